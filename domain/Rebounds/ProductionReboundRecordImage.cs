using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.Production.Rebounds;

/// <summary>
/// A photo of a rebound record.
/// </summary>
public class ProductionReboundRecordImage : CreationAuditedEntity<Guid>
{
    /// <summary>The <see cref="ProductionReboundRecord"/> this photo belongs to.</summary>
    public virtual Guid RecordId { get; set; }
    public virtual int Index { get; set; }
    public virtual string Url { get; set; }

    public ProductionReboundRecordImage()
    {
    }

    public ProductionReboundRecordImage(Guid id) : base(id)
    {
    }
}
