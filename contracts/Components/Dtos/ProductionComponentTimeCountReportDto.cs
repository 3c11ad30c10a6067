/*
 * One point of a time report: a moment and its component count.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionComponentTimeCountReportDto
{
    public DateTime Time { get; set; }

    public int Count { get; set; }
}
