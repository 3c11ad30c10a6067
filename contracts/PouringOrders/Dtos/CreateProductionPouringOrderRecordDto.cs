namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

/// <summary>
/// A new pouring order of a component; its project ids are taken from the component.
/// </summary>
public class CreateProductionPouringOrderRecordDto : UpdateProductionPouringOrderRecordDto
{
    public Guid ComponentId { get; set; }
}
