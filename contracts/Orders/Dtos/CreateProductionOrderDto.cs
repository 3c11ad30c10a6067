/*
 * Order create input: the update members plus the project, unit project and part project ids.
 */
namespace Zalvotia.Ics.Production.Orders.Dtos;

public class CreateProductionOrderDto : UpdateProductionOrderDto
{
    public Guid ProjectId { get; set; }

    public Guid UnitProjectId { get; set; }

    public Guid PartProjectId { get; set; }
}
