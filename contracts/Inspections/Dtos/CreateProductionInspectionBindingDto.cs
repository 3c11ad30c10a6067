/*
 * Binding inspection create input: the update members plus the component id.
 */
namespace Zalvotia.Ics.Production.Inspections.Dtos;

public class CreateProductionInspectionBindingDto : UpdateProductionInspectionBindingDto
{
    public Guid ComponentId { get; set; }
}
