namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionSprayCuringStartInputDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }

    /// <summary>
    /// The steam curing unit to bind, or <see cref="Guid.Empty"/> for none.
    /// </summary>
    public Guid SteamCuringClientId { get; set; }
}
