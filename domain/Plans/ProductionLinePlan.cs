using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Production.Plans;

/// <summary>
/// A line plan: components planned together on one pedestal.
/// </summary>
public class ProductionLinePlan : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid? PedestalId { get; set; }
    public virtual DateTime PlanTime { get; set; }
    /// <summary>Component ids joined by commas.</summary>
    public virtual string ComponentIdArr { get; set; }
    /// <summary>Component numbers joined by commas, in the order of <see cref="ComponentIdArr"/>.</summary>
    public virtual string ComponentCodeArr { get; set; }

    public ProductionLinePlan()
    {
    }

    public ProductionLinePlan(Guid id) : base(id)
    {
    }
}
