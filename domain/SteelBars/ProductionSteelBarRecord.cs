using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Components;

namespace Zalvotia.Ics.Production.SteelBars;

/// <summary>
/// A steel-bar scan of a component uploaded by a device, with its readings and photos.
/// </summary>
public class ProductionSteelBarRecord : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string DeviceNo { get; set; }
    public virtual int RecordType { get; set; }
    public virtual Guid ComponentId { get; set; }
    public virtual ProductionComponent Component { get; set; }
    /// <summary>When the device took the record.</summary>
    public virtual DateTime RecordTime { get; set; }
    /// <summary>When the server received the record.</summary>
    public virtual DateTime ServerTime { get; set; }

    public virtual ICollection<ProductionSteelBarRecordDetail> Details { get; set; } = new List<ProductionSteelBarRecordDetail>();
    public virtual ICollection<ProductionSteelBarRecordImage> Images { get; set; } = new List<ProductionSteelBarRecordImage>();

    public ProductionSteelBarRecord()
    {
    }

    public ProductionSteelBarRecord(Guid id) : base(id)
    {
    }
}
