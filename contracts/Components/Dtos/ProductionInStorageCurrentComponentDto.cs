namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// The components a gantry is currently moving (cached per gantry).
/// </summary>
public class ProductionInStorageCurrentComponentDto
{
    public List<ProductionComponentDto> List { get; set; }
}
