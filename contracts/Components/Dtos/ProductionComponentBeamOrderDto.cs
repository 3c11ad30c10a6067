namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// One beam order of a project and straddle type.
/// </summary>
public class ProductionComponentBeamOrderDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public string StraddleType { get; set; }

    public string BeamOrder { get; set; }
}
