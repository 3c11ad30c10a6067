using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// A component type (beam order) of a part project; its beam order, straddle type, remark and
/// extra properties are copied onto the components of the type.
/// </summary>
public class ProductionComponentTypeInfo : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid ProjectId { get; set; }
    public virtual Guid UnitProjectId { get; set; }
    public virtual Guid PartProjectId { get; set; }
    public virtual string BeamOrder { get; set; }
    public virtual string StraddleType { get; set; }
    public virtual string Remark { get; set; }

    public ProductionComponentTypeInfo()
    {
    }

    public ProductionComponentTypeInfo(Guid id) : base(id)
    {
    }
}
