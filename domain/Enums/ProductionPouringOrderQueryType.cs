namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// Which check queue a pouring order list request asks for.
/// </summary>
public enum ProductionPouringOrderQueryType
{
    InQuality = 0,
    InSecurity = 1
}
