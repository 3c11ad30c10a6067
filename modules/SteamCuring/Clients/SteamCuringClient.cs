using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.SteamCuring.Clients;

/// <summary>
/// A steam curing unit; while it cures a component it records that component's id and code.
/// </summary>
public class SteamCuringClient : FullAuditedAggregateRoot<Guid>
{
    public Guid? ComponentId { get; set; }

    public string? ComponentName { get; set; }

    public SteamCuringClient()
    {
    }
}
