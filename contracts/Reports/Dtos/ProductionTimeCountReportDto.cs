/*
 * One point of a time series: a time and its count.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProductionTimeCountReportDto
{
    public DateTime Time { get; set; }

    public int Count { get; set; }
}
