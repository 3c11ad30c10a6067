/*
 * Filter values that a component list request uses to select components by progress: plans,
 * binding, inspection steps, pouring, spray curing, storage and leaving storage.
 */
namespace Zalvotia.Ics.Production.Enums;

/// <summary>
/// The progress filter of a component list request.
/// </summary>
public enum ProductionComponentRequestStatus
{
    No = 0,
    /// <summary>
    /// Only No is numbered explicitly, so each later member takes the next number: IsPlanYes is 5
    /// and No2 is 35. Inserting a member shifts every value after it.
    /// </summary>
    IsMonthlyPlanYes,
    IsMonthlyPlanNo,
    IsWeeklyPlanYes,
    IsWeeklyPlanNo,
    IsPlanYes,
    IsBindingNo,
    IsBindingYes,
    IsBindingEndYes,
    IsBindingEndNo,
    InspectionStepYes,
    InspectionStepFrameworkYes,
    InspectionStepFrameworkEndYes,
    InspectionStepFrameworkEndNo,
    InspectionStepFrameworkEndYesAndCleanRMNo,
    InspectionStepCleanRMNoAndNo,
    InspectionStepRMQM,
    InStorageYes,
    InStorageOne,
    InStorageNoAndBeamYes,
    InStorageNoAndPouringYes,
    IsPouringEndYes,
    IsPouringEndNo,
    IsPouringAndNoSprayCuring,
    IsSprayCuringYes,
    IsSprayCuringEndYes,
    IsSprayCuringEndNo,
    IsSprayCuringEndAndNoInStorage,
    IsSprayCuringEndAndInStorageYes,
    IsSprayCuringEndAndInStorageOver30Days,
    OutStorageYes,
    OutStorageNoAndOutStoragePlanYes,
    OutStorageNoAndIsOutStoragePlanYes,
    OutStoragePlanYes,
    OutStorage,
    No2
}
