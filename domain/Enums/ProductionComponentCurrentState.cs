/*
 * Production steps a component can reach, from pedestal planning through rebar, pouring,
 * finishing, curing and demolding to storage; ProductionProcessesSetting picks a message group per
 * value.
 */
namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The production step a component has reached.
/// </summary>
public enum ProductionComponentCurrentState
{
    /// <summary>
    /// The value 0, so an unset state reads as UnKnown; numbers are stored, so existing ones must
    /// not change.
    /// </summary>
    UnKnown = 0,
    ProductionPouringPlanTask = 1,
    ProductionPlan = 2,
    InRebar = 3,
    InRebarCompleted = 4,
    Loaded = 5,
    Unloaded = 6,
    ProductionPouringOrder = 7,
    ProductionPouringOrderCompletion = 8,
    ProductionPouringStart = 9,
    ProductionPouringConcreteChack = 10,
    ProductionVibration = 11,
    Vibrating = 12,
    VibratorMove = 13,
    VibratorStop = 14,
    ProductionSmooth = 15,
    Scalping = 16,
    ProductionSurfaceAcidPickling = 17,
    ProductionExposedStoneWashing = 18,
    ProductionExposedStoneProtection = 19,
    ProductionPouringFinish = 20,
    ProductionSprayCuring = 21,
    Demolding = 22,
    Stored = 23,
    Unstored = 24
}
