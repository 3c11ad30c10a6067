namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProductionReportYearlyStatementDto
{
    public string StraddleType { get; set; }

    public string BeamOrder { get; set; }

    /// <summary>
    /// Volume of one piece.
    /// </summary>
    public float CubicMeter { get; set; }

    public int AllCount { get; set; }

    /// <summary>
    /// Poured before the period.
    /// </summary>
    public int LastCount { get; set; }

    /// <summary>
    /// Pieces poured per month of the period.
    /// </summary>
    public List<int> CompletedList { get; set; }

    public int TotalCompleted { get; set; }

    public float TotalCubicMeter { get; set; }
}
