namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The result of an inspection.
/// </summary>
public enum ProductionInspectionState
{
    QualityNormal = 0,
    Qualified = 1
}
