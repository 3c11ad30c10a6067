/*
 * Counts per project, unit, part and straddle type at each stage from planned to out of storage,
 * with a progress percentage.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProjectCountListDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid? UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid? PartProjectId { get; set; }

    public string PartProjectName { get; set; }

    public string StraddleType { get; set; }

    public int AllCount { get; set; }

    public int PlanCount { get; set; }

    public int PouringOrderCount { get; set; }

    /// <summary>
    /// Separate from PouringOrderCount. The two pair by name with ProductionComponent's
    /// IsPouringEnd and IsPouringOrder.
    /// </summary>
    public int PouringEndCount { get; set; }

    public int InStorageCount { get; set; }

    public int OutStorageCount { get; set; }

    /// <summary>
    /// Percentage, two decimals.
    /// </summary>
    public double Progress { get; set; }
}
