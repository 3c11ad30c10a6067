namespace Zalvotia.Ics.Production.Reports.Dtos;

/// <summary>
/// Capacity (Count) and occupied slots (UseCount) of one pedestal group.
/// </summary>
public class ProductionPedestalAreaReportDto
{
    public Guid GroupId { get; set; }

    public string Name { get; set; }

    public int Count { get; set; }

    public int UseCount { get; set; }
}
