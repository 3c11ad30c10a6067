using Volo.Abp.Domain.Entities.Auditing;
using Zalvotia.Ics.SteamCuring.Enums;

namespace Zalvotia.Ics.SteamCuring.Records;

/// <summary>
/// One humidity and temperature reading taken while a component cures.
/// </summary>
public class SteamCuringRecord : FullAuditedAggregateRoot<Guid>
{
    public Guid? ComponentId { get; set; }

    public SteamCuringRecordStatus Status { get; set; }

    public float Humidity { get; set; }

    public float Temperature1 { get; set; }

    public SteamCuringRecord()
    {
    }
}
