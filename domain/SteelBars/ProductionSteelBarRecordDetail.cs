using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.Production.SteelBars;

/// <summary>
/// One reading of a steel-bar record.
/// </summary>
public class ProductionSteelBarRecordDetail : CreationAuditedEntity<Guid>
{
    /// <summary>The <see cref="ProductionSteelBarRecord"/> this reading belongs to.</summary>
    public virtual Guid RecordId { get; set; }
    public virtual int Direction { get; set; }
    public virtual DateTime ServerTime { get; set; }

    public ProductionSteelBarRecordDetail()
    {
    }

    public ProductionSteelBarRecordDetail(Guid id) : base(id)
    {
    }
}
