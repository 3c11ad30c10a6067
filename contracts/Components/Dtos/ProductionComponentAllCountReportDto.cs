/*
 * Component totals for a count report: overall, planned, in storage, out of storage and with
 * binding ended.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionComponentAllCountReportDto
{
    public int AllCount { get; set; }

    public int PlanCount { get; set; }

    public int InStorageCount { get; set; }

    public int OutStorageCount { get; set; }

    public int BindingEndCount { get; set; }
}
