namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The state of a pouring order and of its quality and security checks.
/// </summary>
public enum ProductionPouringOrderCheckState
{
    UnDo = 0,
    Undone = 1,
    Receiving = 2,
    Ready = 3,
    Agree = 4,
    NotAgree = 5
}
