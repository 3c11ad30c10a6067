namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// Adds a component to the list a gantry is currently moving.
/// </summary>
public class ProductionOutStorageCurrentComponentInputDto
{
    public Guid GantryId { get; set; }

    public Guid ComponentId { get; set; }
}
