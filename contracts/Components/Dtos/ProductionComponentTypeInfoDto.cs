using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// A component type (beam order) of a part project; its extra properties are copied to its components.
/// </summary>
public class ProductionComponentTypeInfoDto : ExtensibleEntityDto<Guid>
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid PartProjectId { get; set; }

    public string PartProjectName { get; set; }

    public string BeamOrder { get; set; }

    public string StraddleType { get; set; }

    public string Remark { get; set; }
}
