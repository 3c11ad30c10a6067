namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// Where the default position of a binding inspection comes from
/// (setting <c>Production.InspectionPositionFrom</c>).
/// </summary>
public enum InspectionPositionFrom
{
    /// <summary>No position is proposed.</summary>
    Componen = 0,
    /// <summary>The name of the component's planned pedestal.</summary>
    PourOrder = 1
}
