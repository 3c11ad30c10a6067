namespace Zalvotia.Ics.PrefabricationYard.Enums;

/// <summary>
/// Occupation state of a pedestal.
/// </summary>
public enum PrefabricationYardPedestalState
{
    Default = 0,

    /// <summary>
    /// Released; nothing is on the pedestal.
    /// </summary>
    Free = 1,

    /// <summary>
    /// A component is on the pedestal.
    /// </summary>
    Occupied = 2,

    /// <summary>
    /// Taken by a component's production plan.
    /// </summary>
    Used = 3,

    /// <summary>
    /// Taken by a line plan of several components.
    /// </summary>
    ComponentPlan = 4
}
