using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Components;

namespace Zalvotia.Ics.Production.Rebounds;

/// <summary>
/// A rebound-hammer test of a component uploaded by a device, with its readings and photos.
/// </summary>
public class ProductionReboundRecord : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string DeviceNo { get; set; }
    public virtual Guid? OperatorUserId { get; set; }
    public virtual Guid ComponentId { get; set; }
    public virtual ProductionComponent Component { get; set; }
    public virtual bool IsQualified { get; set; }
    /// <summary>When the device took the record.</summary>
    public virtual DateTime RecordTime { get; set; }
    /// <summary>When the server received the record.</summary>
    public virtual DateTime ServerTime { get; set; }

    public virtual ICollection<ProductionReboundRecordDetail> Details { get; set; } = new List<ProductionReboundRecordDetail>();
    public virtual ICollection<ProductionReboundRecordImage> Images { get; set; } = new List<ProductionReboundRecordImage>();

    public ProductionReboundRecord()
    {
    }

    public ProductionReboundRecord(Guid id) : base(id)
    {
    }
}
