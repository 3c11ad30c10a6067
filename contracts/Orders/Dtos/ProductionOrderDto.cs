using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Orders.Dtos;

/// <summary>
/// A production order of a part project, with the project names looked up after mapping.
/// </summary>
public class ProductionOrderDto : EntityDto<Guid>
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid PartProjectId { get; set; }

    public string PartProjectName { get; set; }

    public string Code { get; set; }

    public int State { get; set; }
}
