/*
 * Editable members of a binding inspection; the create input extends them with the component id.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

public class UpdateProductionInspectionBindingDto
{
    public DateTime RecordTime { get; set; }

    public string Position { get; set; }

    public ProductionInspectionState State { get; set; }

    public string Remark { get; set; }
}
