/*
 * Carries the code and numeric state that an order update may set.
 */
namespace Zalvotia.Ics.Production.Orders.Dtos;

public class UpdateProductionOrderDto
{
    public string Code { get; set; }

    public int State { get; set; }
}
