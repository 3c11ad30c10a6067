using Zalvotia.Ics.PrefabricationYard.Enums;

namespace Zalvotia.Ics.PrefabricationYard.Depots;

/// <summary>
/// Pedestal types as constants, so queries can compare <c>PrefabricationYardPedestal.PedestalType</c>
/// with them and still be translated to SQL.
/// </summary>
public static class PedestalType
{
    public const PrefabricationYardPedestalType Production = PrefabricationYardPedestalType.Production;
}
