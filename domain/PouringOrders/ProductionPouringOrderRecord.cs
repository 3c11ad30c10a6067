/*
 * Pouring order entity for one component. It holds the project hierarchy, the concrete data, an
 * overall state, and separate quality, security, onsite, slump and blend results, together with
 * the step the order has reached. The full constructor copies its arguments onto the properties.
 * The parameterless constructor leaves every property at its default.
 */
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders;

/// <summary>
/// The pouring order (task sheet) of one component, with its quality and security checks.
/// </summary>
public class ProductionPouringOrderRecord : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    /// <summary>
    /// The record repository's GetNewCodeAsync gives the next code of the day in the form
    /// JZL-yyyyMMdd-N.
    /// </summary>
    public virtual string Code { get; set; }
    public virtual DateTime PouringTime { get; set; }
    public virtual Guid ProjectId { get; set; }
    /// <summary>
    /// Unlike ProjectId, the unit and part project ids are nullable, so an order can name a project
    /// without them.
    /// </summary>
    public virtual Guid? UnitProjectId { get; set; }
    public virtual Guid? PartProjectId { get; set; }
    /// <summary>
    /// Each order points to exactly one component.
    /// </summary>
    public virtual Guid ComponentId { get; set; }
    /// <summary>Construction position.</summary>
    public virtual string ConsPos { get; set; }
    /// <summary>Concrete grade.</summary>
    public virtual string BetLev { get; set; }
    public virtual string Recipe { get; set; }
    /// <summary>Concrete volume.</summary>
    public virtual double ProdMete { get; set; }
    /// <summary>
    /// Overall order state. It uses the same ProductionPouringOrderCheckState values as the
    /// individual checks.
    /// </summary>
    public virtual ProductionPouringOrderCheckState State { get; set; }
    public virtual string Remark { get; set; }

    /// <summary>
    /// Result of the quality check. The user and time beside it are nullable, so they may stay
    /// empty while no checker is recorded.
    /// </summary>
    public virtual ProductionPouringOrderCheckState QualityState { get; set; }
    public virtual Guid? QualityUserId { get; set; }
    public virtual DateTime? QualityTime { get; set; }
    public virtual string QualityRemark { get; set; }

    /// <summary>
    /// Result of the security check. The checker's name is stored as text next to the user id.
    /// </summary>
    public virtual ProductionPouringOrderCheckState SecurityState { get; set; }
    public virtual Guid? SecurityUserId { get; set; }
    public virtual string SecurityUserName { get; set; }
    public virtual DateTime? SecurityTime { get; set; }
    public virtual string SecurityRemark { get; set; }
    /// <summary>
    /// The onsite and slump values are text, and each has its own check state.
    /// </summary>
    public virtual string Onsite { get; set; }
    public virtual ProductionPouringOrderCheckState OnsiteState { get; set; }
    public virtual string Slump { get; set; }
    public virtual ProductionPouringOrderCheckState SlumpState { get; set; }

    public virtual ProductionPouringOrderCheckState BlendState { get; set; }
    public virtual string WorkerName { get; set; }
    public virtual bool IsProduction { get; set; }
    /// <summary>
    /// Compared with ProductionPouringOrderType.BeamYes (Over, 6), which marks an order that passed
    /// both checks.
    /// </summary>
    public virtual ProductionPouringOrderStep CurrentStep { get; set; }

    public ProductionPouringOrderRecord()
    {
    }

    /// <summary>
    /// The constructor takes no onsite or slump arguments, so Onsite and Slump stay null and
    /// OnsiteState and SlumpState stay UnDo (0) until they are set.
    /// </summary>
    public ProductionPouringOrderRecord(
        Guid id,
        Guid? tenantId,
        string name,
        string code,
        DateTime pouringTime,
        Guid projectId,
        Guid? unitProjectId,
        Guid? partProjectId,
        Guid componentId,
        string consPos,
        string betLev,
        string recipe,
        double prodMete,
        ProductionPouringOrderCheckState state,
        string remark,
        ProductionPouringOrderCheckState qualityState,
        Guid? qualityUserId,
        DateTime? qualityTime,
        string qualityRemark,
        ProductionPouringOrderCheckState securityState,
        Guid? securityUserId,
        string securityUserName,
        DateTime? securityTime,
        string securityRemark,
        ProductionPouringOrderCheckState blendState,
        string workerName,
        bool isProduction,
        ProductionPouringOrderStep currentStep,
        ExtraPropertyDictionary extraProperties)
        : base(id)
    {
        TenantId = tenantId;
        Name = name;
        Code = code;
        PouringTime = pouringTime;
        ProjectId = projectId;
        UnitProjectId = unitProjectId;
        PartProjectId = partProjectId;
        ComponentId = componentId;
        ConsPos = consPos;
        BetLev = betLev;
        Recipe = recipe;
        ProdMete = prodMete;
        State = state;
        Remark = remark;
        QualityState = qualityState;
        QualityUserId = qualityUserId;
        QualityTime = qualityTime;
        QualityRemark = qualityRemark;
        SecurityState = securityState;
        SecurityUserId = securityUserId;
        SecurityUserName = securityUserName;
        SecurityTime = securityTime;
        SecurityRemark = securityRemark;
        BlendState = blendState;
        WorkerName = workerName;
        IsProduction = isProduction;
        CurrentStep = currentStep;
        // A null dictionary is replaced by an empty one, so ExtraProperties is never null after
        // this constructor.
        ExtraProperties = extraProperties ?? new ExtraPropertyDictionary();
    }
}
