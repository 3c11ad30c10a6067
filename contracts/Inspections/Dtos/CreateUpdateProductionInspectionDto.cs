/*
 * Create and update input for an inspection: component id, step type, state and record time.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

public class CreateUpdateProductionInspectionDto
{
    public Guid ComponentId { get; set; }

    public ProductionInspectionType Type { get; set; }

    public ProductionInspectionState State { get; set; }

    public DateTime RecordTime { get; set; }
}
