/*
 * Create and update input for an area: its name and area type id.
 */
namespace Zalvotia.Ics.Production.Infos.Dtos;

public class CreateUpdateProductionAreaDto
{
    public string Name { get; set; }

    public Guid AreaTypeId { get; set; }
}
