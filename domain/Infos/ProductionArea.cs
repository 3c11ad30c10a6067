using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Production.Infos;

/// <summary>
/// A production area of the yard, of one area type.
/// </summary>
public class ProductionArea : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual Guid AreaTypeId { get; set; }

    public ProductionArea()
    {
    }

    public ProductionArea(Guid id) : base(id)
    {
    }
}
