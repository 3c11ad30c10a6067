/*
 * Creating a line plan takes exactly the same fields as updating one.
 */
namespace Zalvotia.Ics.Production.Plans.Dtos;

public class CreateProductionLinePlanDto : UpdateProductionLinePlanDto
{
}
