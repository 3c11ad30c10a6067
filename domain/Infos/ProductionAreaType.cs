using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Production.Infos;

/// <summary>
/// A kind of production area, with its display colour and image.
/// </summary>
public class ProductionAreaType : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string Code { get; set; }
    public virtual string Color { get; set; }
    public virtual string ImgUrl { get; set; }
    public virtual string Remark { get; set; }

    public ProductionAreaType()
    {
    }

    public ProductionAreaType(Guid id) : base(id)
    {
    }
}
