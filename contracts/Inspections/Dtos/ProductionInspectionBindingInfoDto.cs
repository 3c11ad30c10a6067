/*
 * Flat view of one binding inspection together with its component. It holds the inspection's own
 * members, then the component's project and identifying members, then a set of the component's
 * step-end flags.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections.Dtos;

/// <summary>
/// A binding inspection joined with its component; the extra properties are the component's.
/// </summary>
public class ProductionInspectionBindingInfoDto : ExtensibleEntityDto<Guid>
{
    public Guid ComponentId { get; set; }
    public DateTime RecordTime { get; set; }
    public string Position { get; set; }
    public ProductionInspectionState State { get; set; }
    public string Remark { get; set; }

    /// <summary>
    /// The members from here down describe the inspected component.
    /// </summary>
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; }
    public Guid? UnitProjectId { get; set; }
    public string UnitProjectName { get; set; }
    public string No { get; set; }
    public string Pile { get; set; }
    public string StraddleType { get; set; }
    public double Length { get; set; }
    public string BeamOrder { get; set; }
    public string YZHP { get; set; }
    public string SJJXZH { get; set; }
    public string SJJDZH { get; set; }
    public string XBJZ { get; set; }
    /// <summary>
    /// Only the end flags of binding, framework, pouring and spray curing are carried here, with
    /// none of their start flags or times.
    /// </summary>
    public bool IsPlan { get; set; }
    public bool IsBindingEnd { get; set; }
    public bool IsFrameworkEnd { get; set; }
    public bool IsPouringOrder { get; set; }
    public bool IsPouringEnd { get; set; }
    public bool IsSprayCuringEnd { get; set; }
    public bool IsInStorage { get; set; }
    public bool IsOutStoragePlan { get; set; }
    public bool IsOutStorage { get; set; }
}
