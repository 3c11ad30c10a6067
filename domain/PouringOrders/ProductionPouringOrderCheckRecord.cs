using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders;

/// <summary>
/// One check made on a pouring order: who, when, with which result, at which step.
/// </summary>
public class ProductionPouringOrderCheckRecord : CreationAuditedEntity<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    /// <summary>The pouring order (<see cref="ProductionPouringOrderRecord"/>) checked.</summary>
    public virtual Guid RecordId { get; set; }
    public virtual Guid UserId { get; set; }
    public virtual DateTime Time { get; set; }
    public virtual ProductionPouringOrderCheckState State { get; set; }
    public virtual ProductionPouringOrderStep Step { get; set; }

    public ProductionPouringOrderCheckRecord()
    {
    }

    public ProductionPouringOrderCheckRecord(
        Guid id,
        Guid? tenantId,
        Guid recordId,
        Guid userId,
        DateTime time,
        ProductionPouringOrderCheckState state,
        ProductionPouringOrderStep step)
        : base(id)
    {
        TenantId = tenantId;
        RecordId = recordId;
        UserId = userId;
        Time = time;
        State = state;
        Step = step;
    }
}
