/*
 * Binding inspection entity tied to a component through ComponentId, with its record time,
 * position text, result and remark, plus ABP audit and tenant fields.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections;

/// <summary>
/// The rebar binding inspection of a component.
/// </summary>
public class ProductionInspectionBinding : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual Guid ComponentId { get; set; }
    public virtual DateTime RecordTime { get; set; }
    /// <summary>
    /// Free text; the Production.InspectionPositionFrom setting decides what is proposed here.
    /// </summary>
    public virtual string Position { get; set; }
    public virtual ProductionInspectionState State { get; set; }
    public virtual string Remark { get; set; }

    public ProductionInspectionBinding()
    {
    }

    public ProductionInspectionBinding(Guid id) : base(id)
    {
    }
}
