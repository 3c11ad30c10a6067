namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// Puts every component of a project, straddle type and beam order on the monthly plan.
/// </summary>
public class SubmitBeamOrderMonthlyPlanInputDto
{
    public Guid ProjectId { get; set; }

    public string StraddleType { get; set; }

    public string BeamOrder { get; set; }

    public DateTime PlanTime { get; set; }
}
