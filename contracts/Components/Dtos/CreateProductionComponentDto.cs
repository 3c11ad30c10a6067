namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// A new component; the members declared here are set only when the component is created.
/// </summary>
public class CreateProductionComponentDto : UpdateProductionComponentDto
{
    public Guid ProjectId { get; set; }

    public Guid? UnitProjectId { get; set; }

    public Guid? PartProjectId { get; set; }

    public Guid? OrderDetailId { get; set; }

    public Guid? TypeInfoId { get; set; }

    public string No { get; set; }

    public string Type { get; set; }

    public bool IsXinBang { get; set; }
}
