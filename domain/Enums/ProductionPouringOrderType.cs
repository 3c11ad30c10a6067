namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// Named pouring order steps compared with <c>ProductionComponent.PouringOrderStep</c>.
/// </summary>
public static class ProductionPouringOrderType
{
    /// <summary>
    /// The pouring order passed both checks: the beam may be poured.
    /// </summary>
    public const ProductionPouringOrderStep BeamYes = ProductionPouringOrderStep.Over;
}
