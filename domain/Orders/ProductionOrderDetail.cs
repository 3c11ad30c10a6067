using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Components;

namespace Zalvotia.Ics.Production.Orders;

/// <summary>
/// A line of a production order: how many components of one component type to make.
/// </summary>
public class ProductionOrderDetail : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid OrderId { get; set; }
    public virtual Guid TypeInfoId { get; set; }
    public virtual string BeamOrder { get; set; }
    public virtual string StraddleType { get; set; }
    public virtual string Remark { get; set; }
    public virtual int Count { get; set; }

    /// <summary>The component type of <see cref="TypeInfoId"/>.</summary>
    public virtual ProductionComponentTypeInfo ComponentTypeInfo { get; set; }

    public ProductionOrderDetail()
    {
    }

    public ProductionOrderDetail(Guid id) : base(id)
    {
    }
}
