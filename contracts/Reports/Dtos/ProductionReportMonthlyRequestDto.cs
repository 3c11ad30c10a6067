namespace Zalvotia.Ics.Production.Reports.Dtos;

/// <summary>
/// A project (optional) and the half-open period [StartDate, EndDate).
/// </summary>
public class ProductionReportMonthlyRequestDto
{
    public Guid? ProjectId { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
