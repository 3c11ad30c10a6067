using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.Production.SteelBars;

/// <summary>
/// A photo of a steel-bar record.
/// </summary>
public class ProductionSteelBarRecordImage : CreationAuditedEntity<Guid>
{
    /// <summary>The <see cref="ProductionSteelBarRecord"/> this photo belongs to.</summary>
    public virtual Guid RecordId { get; set; }
    public virtual int Index { get; set; }
    public virtual string Url { get; set; }
    public virtual DateTime ServerTime { get; set; }

    public ProductionSteelBarRecordImage()
    {
    }

    public ProductionSteelBarRecordImage(Guid id) : base(id)
    {
    }
}
