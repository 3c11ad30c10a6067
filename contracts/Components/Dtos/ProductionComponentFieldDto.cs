namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// A component field to show: its caption, the field it reads and, optionally, the field that renders it.
/// </summary>
public class ProductionComponentFieldDto
{
    public string Name { get; set; }

    public string Field { get; set; }

    public string? RenderField { get; set; }
}
