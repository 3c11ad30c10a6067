/*
 * Creates a component type: the update members plus three required, non-nullable project ids.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class CreateProductionComponentTypeInfoDto : UpdateProductionComponentTypeInfoDto
{
    public Guid ProjectId { get; set; }

    public Guid UnitProjectId { get; set; }

    public Guid PartProjectId { get; set; }
}
