namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProductionReportMonthlyStatementDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid? UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid? PartProjectId { get; set; }

    public string StraddleType { get; set; }

    public string BeamOrder { get; set; }

    /// <summary>
    /// Volume of one piece.
    /// </summary>
    public float CubicMeter { get; set; }

    /// <summary>
    /// Pieces poured per day of the period.
    /// </summary>
    public List<int> CompletedList { get; set; }

    public int TotalCompleted { get; set; }

    public float TotalCubicMeter { get; set; }
}
