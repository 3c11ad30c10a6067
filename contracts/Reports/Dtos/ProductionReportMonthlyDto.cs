/*
 * One row of the monthly report, keyed by project, unit and part project plus straddle type and
 * beam order, with counts at each stage.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProductionReportMonthlyDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid? UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid? PartProjectId { get; set; }

    public string PartProjectName { get; set; }

    public string StraddleType { get; set; }

    public string BeamOrder { get; set; }

    /// <summary>
    /// The row's total; the four counts below are per stage.
    /// </summary>
    public int Count { get; set; }

    public int PlanRecordCount { get; set; }

    public int PouringCount { get; set; }

    public int InStorageCount { get; set; }

    public int OutStorageCount { get; set; }
}
