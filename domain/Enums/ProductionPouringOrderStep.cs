namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The step a pouring order (and each component bound to it) has reached.
/// </summary>
public enum ProductionPouringOrderStep
{
    NotBinded = 0,
    TaskOrder = 1,
    Add = 2,
    Quality = 3,
    Security = 4,
    Pouring = 5,
    Over = 6
}
