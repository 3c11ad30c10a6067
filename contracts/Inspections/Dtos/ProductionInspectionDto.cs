using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

/// <summary>
/// An inspection of one production step of a component.
/// </summary>
public class ProductionInspectionDto : EntityDto<Guid>
{
    public Guid ComponentId { get; set; }

    public string ComponentNo { get; set; }

    public string ProjectName { get; set; }

    public ProductionInspectionType Type { get; set; }

    public ProductionInspectionState State { get; set; }

    public DateTime RecordTime { get; set; }
}
