/*
 * Models one precast component through production: monthly and weekly plans, line plan, rebar
 * binding, framework, pouring order, pouring, spray curing, storage and leaving storage. Each step
 * is a flag with its time and a user or remark. GetCurrentState folds the flags into one state by
 * testing the latest step first. ResetInit undoes only the line-plan steps. Neither method writes
 * the stored CurrentState, so that field agrees with GetCurrentState only when a caller assigns
 * it.
 */
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// A precast component (beam) and its progress through the production steps.
/// </summary>
public class ProductionComponent : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// Tenant of the component; ABP's multi-tenancy data filter applies to it because the class
    /// implements IMultiTenant.
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    /// <summary>
    /// ProjectId is required; unit and part project are optional.
    /// </summary>
    public virtual Guid ProjectId { get; set; }
    public virtual Guid? UnitProjectId { get; set; }
    public virtual Guid? PartProjectId { get; set; }
    public virtual Guid? OrderDetailId { get; set; }
    public virtual Guid? TypeInfoId { get; set; }
    public virtual Guid? GroupId { get; set; }

    /// <summary>Production type code, taken from the planned pedestal.</summary>
    public virtual string Type { get; set; }
    public virtual string No { get; set; }
    /// <summary>Sortable number: BeamOrder + "#" + four-digit sequence.</summary>
    public virtual string NoOrder { get; set; }
    public virtual string BeamOrder { get; set; }
    public virtual string StraddleType { get; set; }
    public virtual string Pile { get; set; }
    public virtual double Length { get; set; }
    public virtual string YZHP { get; set; }
    public virtual string SJJXZH { get; set; }
    public virtual string SJJDZH { get; set; }
    public virtual string XBJZ { get; set; }
    public virtual string Remark { get; set; }
    public virtual bool IsXinBang { get; set; }

    /// <summary>
    /// A stored value; GetCurrentState derives the same enum from the flags but does not write
    /// here.
    /// </summary>
    public virtual ProductionComponentCurrentState CurrentState { get; set; }
    /// <summary>
    /// ResetInit sets this back to its default.
    /// </summary>
    public virtual ProductionInspectionType InspectionStep { get; set; }

    /// <summary>
    /// PedestalId and PlanPedestalId are both cleared by ResetInit, while InStoragePedestalId below
    /// is kept.
    /// </summary>
    public virtual Guid? PedestalId { get; set; }

    /// <summary>
    /// Monthly and weekly plan flags count equally in GetCurrentState, and ResetInit leaves them
    /// set.
    /// </summary>
    public virtual bool IsMonthlyPlan { get; set; }
    public virtual DateTime? MonthlyPlanTime { get; set; }
    public virtual bool IsWeeklyPlan { get; set; }
    public virtual DateTime? WeeklyPlanTime { get; set; }

    public virtual bool IsPlan { get; set; }
    public virtual DateTime? PlanTime { get; set; }
    public virtual string PlanRemark { get; set; }
    public virtual Guid? PlanPedestalId { get; set; }
    public virtual Guid? LinePlanId { get; set; }
    /// <summary>
    /// Index within the line plan; ResetInit sets it back to 0.
    /// </summary>
    public virtual int LinePlanIndex { get; set; }

    public virtual bool IsBinding { get; set; }
    public virtual DateTime? BindingTime { get; set; }
    public virtual Guid? BindingUserId { get; set; }
    public virtual bool IsBindingEnd { get; set; }
    public virtual DateTime? BindingEndTime { get; set; }
    public virtual Guid? BindingEndUserId { get; set; }

    public virtual bool IsFramework { get; set; }
    public virtual DateTime? FrameworkTime { get; set; }
    public virtual Guid? FrameworkUserId { get; set; }
    public virtual bool IsFrameworkEnd { get; set; }
    public virtual DateTime? FrameworkEndTime { get; set; }
    public virtual Guid? FrameworkEndUserId { get; set; }

    public virtual bool IsPouringOrder { get; set; }
    public virtual DateTime? PouringOrderTime { get; set; }
    /// <summary>
    /// Only the value Over makes GetCurrentState report the pouring order as complete.
    /// </summary>
    public virtual ProductionPouringOrderStep PouringOrderStep { get; set; }

    public virtual bool IsPouring { get; set; }
    public virtual DateTime? PouringTime { get; set; }
    public virtual Guid? PouringUserId { get; set; }
    public virtual bool IsPouringEnd { get; set; }
    public virtual DateTime? PouringEndTime { get; set; }
    public virtual Guid? PouringEndUserId { get; set; }

    public virtual bool IsSprayCuring { get; set; }
    public virtual DateTime? SprayCuringTime { get; set; }
    public virtual Guid? SprayCuringUserId { get; set; }
    public virtual bool IsSprayCuringEnd { get; set; }
    public virtual DateTime? SprayCuringEndTime { get; set; }
    public virtual Guid? SprayCuringEndUserId { get; set; }

    public virtual bool IsInStorage { get; set; }
    public virtual DateTime? InStorageTime { get; set; }
    public virtual string InStorageRemark { get; set; }
    public virtual Guid? InStoragePedestalId { get; set; }
    /// <summary>True when the component lies in the pedestal's upper slot.</summary>
    public virtual bool InStoragePedestalTop { get; set; }
    /// <summary>
    /// Storage location fields, which ResetInit leaves unchanged.
    /// </summary>
    public virtual Guid? InStorageStorageId { get; set; }
    public virtual string InStoragePosition { get; set; }

    /// <summary>
    /// GetCurrentState ignores IsOutStoragePlan and reports Unstored only from IsOutStorage.
    /// </summary>
    public virtual bool IsOutStoragePlan { get; set; }
    public virtual DateTime? OutStoragePlanTime { get; set; }
    public virtual string OutStoragePlanRemark { get; set; }

    public virtual bool IsOutStorage { get; set; }
    public virtual DateTime? OutStorageTime { get; set; }
    public virtual string OutStorageRemark { get; set; }

    public ProductionComponent()
    {
    }

    /// <summary>
    /// Sets the id through the ABP aggregate root base.
    /// </summary>
    public ProductionComponent(Guid id) : base(id)
    {
    }

    /// <summary>
    /// The latest production step reached, derived from the progress flags.
    /// </summary>
    public virtual ProductionComponentCurrentState GetCurrentState()
    {
        // Checks run from the last step back to the first, so the furthest step wins. For example,
        // IsPouringEnd and IsInStorage both true give Stored.
        if (IsOutStorage) return ProductionComponentCurrentState.Unstored;
        if (IsInStorage) return ProductionComponentCurrentState.Stored;
        // The start and end flags of spray curing map to one state, as the framework flags do
        // below.
        if (IsSprayCuring || IsSprayCuringEnd) return ProductionComponentCurrentState.ProductionSprayCuring;
        if (IsPouringEnd) return ProductionComponentCurrentState.ProductionPouringFinish;
        if (IsPouring) return ProductionComponentCurrentState.ProductionPouringStart;
        // A set pouring order gives ProductionPouringOrder until PouringOrderStep is Over, then
        // ProductionPouringOrderCompletion.
        if (IsPouringOrder)
        {
            return PouringOrderStep == ProductionPouringOrderStep.Over
                ? ProductionComponentCurrentState.ProductionPouringOrderCompletion
                : ProductionComponentCurrentState.ProductionPouringOrder;
        }
        if (IsFramework || IsFrameworkEnd) return ProductionComponentCurrentState.Loaded;
        // Binding end is tested before binding start, so a finished binding reports
        // InRebarCompleted even when IsBinding is also true.
        if (IsBindingEnd) return ProductionComponentCurrentState.InRebarCompleted;
        if (IsBinding) return ProductionComponentCurrentState.InRebar;
        if (IsPlan) return ProductionComponentCurrentState.ProductionPlan;
        // Monthly or weekly plans rank below a line plan; with no flag set the result is UnKnown.
        if (IsWeeklyPlan || IsMonthlyPlan) return ProductionComponentCurrentState.ProductionPouringPlanTask;
        return ProductionComponentCurrentState.UnKnown;
    }

    /// <summary>
    /// Clears the progress a line plan gave: the plan itself, its pedestal and position, and the
    /// binding, framework and pouring-order steps done on it.
    /// </summary>
    public virtual void ResetInit()
    {
        // Type comes from the planned pedestal, so it is emptied along with the plan; the text
        // fields get empty strings, not null.
        Type = "";
        IsPlan = false;
        PlanTime = null;
        PlanRemark = "";
        PlanPedestalId = null;
        PedestalId = null;
        LinePlanId = null;
        LinePlanIndex = 0;

        IsBinding = false;
        BindingTime = null;
        BindingUserId = null;
        IsBindingEnd = false;
        BindingEndTime = null;
        BindingEndUserId = null;

        IsFramework = false;
        FrameworkTime = null;
        FrameworkUserId = null;
        IsFrameworkEnd = false;
        FrameworkEndTime = null;
        FrameworkEndUserId = null;

        // Returns to the enum default, as PouringOrderStep does below.
        InspectionStep = default;

        // Pouring, curing and storage flags are left alone. If none of them is set,
        // GetCurrentState afterwards falls back to the weekly or monthly plan, or to UnKnown.
        IsPouringOrder = false;
        PouringOrderTime = null;
        PouringOrderStep = default;
    }
}
