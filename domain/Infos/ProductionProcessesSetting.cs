using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Infos;

/// <summary>
/// Per-step setting: the message group told when a component reaches the step.
/// </summary>
public class ProductionProcessesSetting : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual ProductionComponentCurrentState Processes { get; set; }
    public virtual Guid? MessageGroupId { get; set; }

    public ProductionProcessesSetting()
    {
    }

    public ProductionProcessesSetting(Guid id) : base(id)
    {
    }
}
