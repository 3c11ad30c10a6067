using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionComponentGetListInput : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// The progress filter of a list page.
    /// </summary>
    public ProductionComponentRequestStatus? Status { get; set; }

    public ProductionComponentCurrentState? CurrentState { get; set; }

    /// <summary>
    /// Ids to leave out, joined by ','.
    /// </summary>
    public string? SkipIds { get; set; }

    public Guid? ProjectId { get; set; }

    public Guid? UnitProjectId { get; set; }

    public Guid? PartProjectId { get; set; }

    public Guid? GroupId { get; set; }

    public string? Type { get; set; }

    /// <summary>
    /// Part of the number.
    /// </summary>
    public string? No { get; set; }

    public string? BeamOrder { get; set; }

    /// <summary>
    /// Part of the straddle type.
    /// </summary>
    public string? StraddleType { get; set; }

    public bool? IsBinding { get; set; }
}
