using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

/// <summary>
/// An inspection of the rebar binding of a component.
/// </summary>
public class ProductionInspectionBindingDto : EntityDto<Guid>
{
    public Guid ComponentId { get; set; }

    public DateTime RecordTime { get; set; }

    public string Position { get; set; }

    public ProductionInspectionState State { get; set; }

    public string Remark { get; set; }
}
