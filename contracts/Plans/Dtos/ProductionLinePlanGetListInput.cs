using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Plans.Dtos;

public class ProductionLinePlanGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? PedestalId { get; set; }

    public DateTime? PlanTime { get; set; }

    /// <summary>
    /// Part of the stored component id list, e.g. one component id.
    /// </summary>
    public string? ComponentIdArr { get; set; }
}
