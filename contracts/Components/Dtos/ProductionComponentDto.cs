/*
 * Carries one component through its production life: its project links, its descriptive members,
 * and then the members for each step, grouped by step. The steps are plans, binding, framework,
 * pouring order, pouring, spray curing, steam curing, stretch, grouting, storage, the
 * out-of-storage plan and out of storage. Creation and update go through their own input types
 * instead.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// A precast component with its progress; the *Name members are looked up after mapping, the
/// steam curing, stretch and grouting members come from the extra properties.
/// </summary>
public class ProductionComponentDto : ExtensibleEntityDto<Guid>
{
    /// <summary>
    /// Only ProjectId is non-nullable; the unit and part projects, order line, type and group links
    /// may all be null.
    /// </summary>
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; }
    public Guid? UnitProjectId { get; set; }
    public string UnitProjectName { get; set; }
    public Guid? PartProjectId { get; set; }
    public string PartProjectName { get; set; }
    public Guid? OrderDetailId { get; set; }
    public Guid? TypeInfoId { get; set; }
    public Guid? GroupId { get; set; }

    /// <summary>
    /// SJJDZH, XBJZ and NoOrder have no counterpart in the create or update inputs.
    /// </summary>
    public string Type { get; set; }
    public string No { get; set; }
    public string NoOrder { get; set; }
    public string BeamOrder { get; set; }
    public string StraddleType { get; set; }
    public string Pile { get; set; }
    public double Length { get; set; }
    public string YZHP { get; set; }
    public string SJJXZH { get; set; }
    public string SJJDZH { get; set; }
    public string XBJZ { get; set; }
    public string Remark { get; set; }
    public bool IsXinBang { get; set; }

    /// <summary>
    /// This is the same enum a process setting uses to pick the message group for a step.
    /// </summary>
    public ProductionComponentCurrentState CurrentState { get; set; }
    /// <summary>
    /// This uses the same enum as the Type of an inspection.
    /// </summary>
    public ProductionInspectionType InspectionStep { get; set; }

    /// <summary>
    /// This pedestal link is separate from the plan and storage pedestal links below.
    /// </summary>
    public Guid? PedestalId { get; set; }
    public string PedestalName { get; set; }

    /// <summary>
    /// Monthly and weekly plans keep only a flag and a nullable time, with no remark or pedestal.
    /// </summary>
    public bool IsMonthlyPlan { get; set; }
    public DateTime? MonthlyPlanTime { get; set; }
    public bool IsWeeklyPlan { get; set; }
    public DateTime? WeeklyPlanTime { get; set; }

    /// <summary>
    /// The day plan mirrors SubmitPlanInputDto with a time, remark and pedestal, and adds a line
    /// plan link and an integer index.
    /// </summary>
    public bool IsPlan { get; set; }
    public DateTime? PlanTime { get; set; }
    public string PlanRemark { get; set; }
    public Guid? PlanPedestalId { get; set; }
    public string PlanPedestalName { get; set; }
    public Guid? LinePlanId { get; set; }
    public int LinePlanIndex { get; set; }

    /// <summary>
    /// Binding, framework, pouring and spray curing each keep a start and an end, and each of those
    /// is a flag, a nullable time, a nullable user id and a user name.
    /// </summary>
    public bool IsBinding { get; set; }
    public DateTime? BindingTime { get; set; }
    public Guid? BindingUserId { get; set; }
    public string BindingUserName { get; set; }
    public bool IsBindingEnd { get; set; }
    public DateTime? BindingEndTime { get; set; }
    public Guid? BindingEndUserId { get; set; }
    public string BindingEndUserName { get; set; }

    public bool IsFramework { get; set; }
    public DateTime? FrameworkTime { get; set; }
    public Guid? FrameworkUserId { get; set; }
    public string FrameworkUserName { get; set; }
    public bool IsFrameworkEnd { get; set; }
    public DateTime? FrameworkEndTime { get; set; }
    public Guid? FrameworkEndUserId { get; set; }
    public string FrameworkEndUserName { get; set; }

    /// <summary>
    /// Pouring order keeps a flag, a time and a step enum, but no user.
    /// </summary>
    public bool IsPouringOrder { get; set; }
    public DateTime? PouringOrderTime { get; set; }
    public ProductionPouringOrderStep PouringOrderStep { get; set; }

    public bool IsPouring { get; set; }
    public DateTime? PouringTime { get; set; }
    public Guid? PouringUserId { get; set; }
    public string PouringUserName { get; set; }
    public bool IsPouringEnd { get; set; }
    public DateTime? PouringEndTime { get; set; }
    public Guid? PouringEndUserId { get; set; }
    public string PouringEndUserName { get; set; }

    public bool IsSprayCuring { get; set; }
    public DateTime? SprayCuringTime { get; set; }
    public Guid? SprayCuringUserId { get; set; }
    public string SprayCuringUserName { get; set; }
    public bool IsSprayCuringEnd { get; set; }
    public DateTime? SprayCuringEndTime { get; set; }
    public Guid? SprayCuringEndUserId { get; set; }
    public string SprayCuringEndUserName { get; set; }

    /// <summary>The steam curing unit bound at the start of curing.</summary>
    public Guid? SteamCuringClientId { get; set; }
    /// <summary>Average humidity over the curing.</summary>
    public float SteamCuringHumidity { get; set; }
    /// <summary>Average temperature over the curing.</summary>
    public float SteamCuringTemperature { get; set; }
    /// <summary>Curing duration in seconds.</summary>
    public int SteamCuringTime { get; set; }

    /// <summary>
    /// Stretch and grouting each keep a flag, a nullable record id and a time, with no user.
    /// </summary>
    public bool IsStretch { get; set; }
    public Guid? StretchId { get; set; }
    public DateTime? StretchTime { get; set; }

    public bool IsGrouting { get; set; }
    public Guid? GroutingId { get; set; }
    public DateTime? GroutingTime { get; set; }

    /// <summary>
    /// Storage can link a pedestal, a storage or both, each nullable with its name, plus a free
    /// position string.
    /// </summary>
    public bool IsInStorage { get; set; }
    public DateTime? InStorageTime { get; set; }
    public string InStorageRemark { get; set; }
    public Guid? InStoragePedestalId { get; set; }
    public string InStoragePedestalName { get; set; }
    /// <summary>True when the component lies in the pedestal's upper slot.</summary>
    public bool InStoragePedestalTop { get; set; }
    public Guid? InStorageStorageId { get; set; }
    public string InStorageStorageName { get; set; }
    public string InStoragePosition { get; set; }

    /// <summary>
    /// The out-of-storage plan and out of storage each keep a flag, a nullable time and a remark.
    /// </summary>
    public bool IsOutStoragePlan { get; set; }
    public DateTime? OutStoragePlanTime { get; set; }
    public string OutStoragePlanRemark { get; set; }

    public bool IsOutStorage { get; set; }
    public DateTime? OutStorageTime { get; set; }
    public string OutStorageRemark { get; set; }
}
