/*
 * Headline totals: all, planned, with a pouring order, in storage and out of storage.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class GetTotlaCountDto
{
    public int AllCount { get; set; }

    public int PlanCount { get; set; }

    public int PouringOrderCount { get; set; }

    public int InStorageCount { get; set; }

    public int OutStorageCount { get; set; }
}
