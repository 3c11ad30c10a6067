using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

/// <summary>
/// Filters on the inspection (ComponentId) and on its component (the others).
/// </summary>
public class ProductionInspectionBindingGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? ComponentId { get; set; }

    public Guid? ProjectId { get; set; }

    public string? Type { get; set; }

    /// <summary>
    /// Part of the component number.
    /// </summary>
    public string? No { get; set; }

    public string? BeamOrder { get; set; }

    /// <summary>
    /// Part of the straddle type.
    /// </summary>
    public string? StraddleType { get; set; }
}
