using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.Production.Rebounds;

/// <summary>
/// One measuring area of a rebound record.
/// </summary>
public class ProductionReboundRecordDetail : CreationAuditedEntity<Guid>
{
    /// <summary>The <see cref="ProductionReboundRecord"/> this area belongs to.</summary>
    public virtual Guid RecordId { get; set; }
    public virtual int Index { get; set; }
    /// <summary>The readings of the area, joined by commas.</summary>
    public virtual string Values { get; set; }

    public ProductionReboundRecordDetail()
    {
    }

    public ProductionReboundRecordDetail(Guid id) : base(id)
    {
    }
}
