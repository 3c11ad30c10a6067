using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Production.Orders;

/// <summary>
/// A production order of a part project; its lines (<see cref="ProductionOrderDetail"/>) generate the components.
/// </summary>
public class ProductionOrder : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid ProjectId { get; set; }
    public virtual Guid UnitProjectId { get; set; }
    public virtual Guid PartProjectId { get; set; }
    public virtual string Code { get; set; }
    public virtual int State { get; set; }

    public ProductionOrder()
    {
    }

    public ProductionOrder(Guid id) : base(id)
    {
    }
}
