using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// A general inspection of a component at one step (binding, framework, end inspection, painting ...).
/// </summary>
public class ProductionInspection : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid ComponentId { get; set; }
    public virtual ProductionInspectionType Type { get; set; }
    public virtual ProductionInspectionState State { get; set; }
    public virtual DateTime RecordTime { get; set; }

    public ProductionInspection()
    {
    }

    public ProductionInspection(Guid id) : base(id)
    {
    }
}
