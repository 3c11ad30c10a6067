namespace Zalvotia.Ics.Production.Plans.Dtos;

public class UpdateProductionLinePlanDto
{
    public Guid? PedestalId { get; set; }

    public DateTime PlanTime { get; set; }

    /// <summary>
    /// Component ids joined by ','.
    /// </summary>
    public string ComponentIdArr { get; set; }
}
