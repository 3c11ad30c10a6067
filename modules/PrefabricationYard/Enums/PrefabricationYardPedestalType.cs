namespace Zalvotia.Ics.PrefabricationYard.Enums;

/// <summary>
/// What a pedestal is used for.
/// </summary>
public enum PrefabricationYardPedestalType
{
    /// <summary>
    /// A production (casting) pedestal.
    /// </summary>
    Production = 0,

    /// <summary>
    /// A demolding pedestal, the one a line plan is placed on.
    /// </summary>
    DemoldingPedestal = 1
}
