using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Plans.Dtos;

/// <summary>
/// A line plan: the components planned together on one pedestal, in order.
/// </summary>
public class ProductionLinePlanDto : EntityDto<Guid>
{
    public Guid? PedestalId { get; set; }

    public string PedestalName { get; set; }

    public DateTime PlanTime { get; set; }

    public Guid[] ComponentIdArr { get; set; }

    /// <summary>
    /// The component numbers, in the order of <see cref="ComponentIdArr"/>.
    /// </summary>
    public string[] ComponentCodeArr { get; set; }
}
