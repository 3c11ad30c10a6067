namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProductionReportProgressDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public Guid? UnitProjectId { get; set; }

    public string UnitProjectName { get; set; }

    public Guid? PartProjectId { get; set; }

    public string BeamOrder { get; set; }

    public int TotelCount { get; set; }

    /// <summary>
    /// Poured before the period.
    /// </summary>
    public int LastCount { get; set; }

    /// <summary>
    /// Poured before the end of the period.
    /// </summary>
    public int NowCount { get; set; }

    /// <summary>
    /// Poured within the period.
    /// </summary>
    public int NowCompleteCount { get; set; }

    /// <summary>
    /// Volume of one piece.
    /// </summary>
    public float CubicMeter { get; set; }

    public float TotalCubicMeter { get; set; }
}
