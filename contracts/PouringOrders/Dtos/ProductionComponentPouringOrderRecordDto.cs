/*
 * Gives a list view of a pouring order joined with fields of its component. The members down to
 * WorkerName mirror the pouring order record. The group after the blank line carries the same
 * names as ProductionComponent's members.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

/// <summary>
/// A pouring order joined with its component; the extra properties are the component's.
/// </summary>
public class ProductionComponentPouringOrderRecordDto : ExtensibleEntityDto<Guid>
{
    public string Name { get; set; }
    public string Code { get; set; }
    public DateTime PouringTime { get; set; }
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; }
    public Guid? UnitProjectId { get; set; }
    public Guid? PartProjectId { get; set; }
    public Guid ComponentId { get; set; }
    public string ConsPos { get; set; }
    public string BetLev { get; set; }
    public string Recipe { get; set; }
    public double ProdMete { get; set; }
    /// <summary>
    /// Overall state. QualityState, SecurityState and BlendState below track separate checks with
    /// the same enum.
    /// </summary>
    public ProductionPouringOrderCheckState State { get; set; }
    public string Remark { get; set; }
    public ProductionPouringOrderCheckState QualityState { get; set; }
    public Guid? QualityUserId { get; set; }
    public DateTime? QualityTime { get; set; }
    public string QualityRemark { get; set; }
    public ProductionPouringOrderCheckState SecurityState { get; set; }
    public Guid? SecurityUserId { get; set; }
    public DateTime? SecurityTime { get; set; }
    public string SecurityRemark { get; set; }
    public ProductionPouringOrderCheckState BlendState { get; set; }
    public string WorkerName { get; set; }

    /// <summary>
    /// From here on the members match ProductionComponent by name: pedestal, type, number, beam
    /// order, straddle type and length.
    /// </summary>
    public Guid? PedestalId { get; set; }
    public string Type { get; set; }
    public string No { get; set; }
    public string BeamOrder { get; set; }
    public string StraddleType { get; set; }
    public double Length { get; set; }
}
