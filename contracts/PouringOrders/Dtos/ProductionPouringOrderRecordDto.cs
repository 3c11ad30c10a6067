/*
 * Gives the full view of one pouring order: its concrete data, an overall state, a quality check
 * and a security check each with user, time and remark, and on-site and slump readings that carry
 * their own states. The name members carry no ids of their own. ProjectName, ComponentNo and the
 * two user names sit beside the ids they belong to.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

/// <summary>
/// A pouring order with its checks; project, component and user names are looked up after mapping.
/// </summary>
public class ProductionPouringOrderRecordDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Code { get; set; }
    public DateTime PouringTime { get; set; }
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; }
    public Guid? UnitProjectId { get; set; }
    public Guid? PartProjectId { get; set; }
    public Guid ComponentId { get; set; }
    /// <summary>
    /// Holds the component's number for ComponentId; it is not a field of the order itself.
    /// </summary>
    public string ComponentNo { get; set; }
    /// <summary>Construction position.</summary>
    public string ConsPos { get; set; }
    /// <summary>Concrete grade.</summary>
    public string BetLev { get; set; }
    public string Recipe { get; set; }
    /// <summary>Concrete volume.</summary>
    public double ProdMete { get; set; }
    public ProductionPouringOrderCheckState State { get; set; }
    public string Remark { get; set; }

    public ProductionPouringOrderCheckState QualityState { get; set; }
    public Guid? QualityUserId { get; set; }
    /// <summary>
    /// The user's name for QualityUserId; SecurityUserName below pairs with SecurityUserId the same
    /// way.
    /// </summary>
    public string QualityUserName { get; set; }
    public DateTime? QualityTime { get; set; }
    public string QualityRemark { get; set; }

    public ProductionPouringOrderCheckState SecurityState { get; set; }
    public Guid? SecurityUserId { get; set; }
    public string SecurityUserName { get; set; }
    public DateTime? SecurityTime { get; set; }
    public string SecurityRemark { get; set; }
    /// <summary>
    /// On-site and slump readings come in with the security check;
    /// ProductionPouringOrderRecordSecurityCheckInputDto carries the same four members.
    /// </summary>
    public string Onsite { get; set; }
    public ProductionPouringOrderCheckState OnsiteState { get; set; }
    public string Slump { get; set; }
    public ProductionPouringOrderCheckState SlumpState { get; set; }

    public ProductionPouringOrderCheckState BlendState { get; set; }
    public string WorkerName { get; set; }
    public bool IsProduction { get; set; }
    /// <summary>
    /// The check step the order has reached. ProductionComponent keeps its own PouringOrderStep of
    /// the same enum, and its Over value marks the order complete there.
    /// </summary>
    public ProductionPouringOrderStep CurrentStep { get; set; }
}
