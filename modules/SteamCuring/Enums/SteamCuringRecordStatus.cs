namespace Zalvotia.Ics.SteamCuring.Enums;

/// <summary>
/// Stage of a steam curing reading; readings past <see cref="Default"/> count toward a component's averages.
/// </summary>
public enum SteamCuringRecordStatus
{
    Default = 0,

    Curing = 1,

    Completed = 2
}
