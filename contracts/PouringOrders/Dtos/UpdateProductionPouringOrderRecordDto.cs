/*
 * Lists the fields of a pouring order that can be edited directly. The quality and security checks
 * are not among them; they go through the CheckAsync overloads or UpdateQualityAsync and
 * UpdateSecurityAsync.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

public class UpdateProductionPouringOrderRecordDto
{
    public string Code { get; set; }
    public DateTime PouringTime { get; set; }
    /// <summary>Construction position.</summary>
    public string ConsPos { get; set; }
    /// <summary>Concrete grade.</summary>
    public string BetLev { get; set; }
    public string Recipe { get; set; }
    /// <summary>Concrete volume.</summary>
    public double ProdMete { get; set; }
    /// <summary>Setting Receiving puts the quality state back to Ready.</summary>
    public ProductionPouringOrderCheckState State { get; set; }
    public string Remark { get; set; }
    public ProductionPouringOrderCheckState BlendState { get; set; }
    public string WorkerName { get; set; }
    /// <summary>
    /// The same flag the pouring order list can filter on.
    /// </summary>
    public bool IsProduction { get; set; }
}
