/*
 * Order line create input: the update members plus the owning order id.
 */
namespace Zalvotia.Ics.Production.Orders.Dtos;

public class CreateProductionOrderDetailDto : UpdateProductionOrderDetailDto
{
    public Guid OrderId { get; set; }
}
