/*
 * Ends spray curing of one component at the given time.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionSprayCuringEndInputDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }
}
