using Zalvotia.Ics.PrefabricationYard.Enums;

namespace Zalvotia.Ics.Production.Reports.Dtos;

/// <summary>
/// A pedestal of a group with the component it holds and that component's project.
/// </summary>
public class ProductionPedestalDto
{
    public string Name { get; set; }

    public PrefabricationYardPedestalState State { get; set; }

    public Guid? ComponentId { get; set; }

    public string ComponentCode { get; set; }

    public Guid? ProjectId { get; set; }

    public string ProjectName { get; set; }
}
