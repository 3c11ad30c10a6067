/*
 * Input for the quality check of a pouring order: the new state, when it was set and an optional
 * remark.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

public class ProductionPouringOrderRecordQualityCheckInputDto
{
    public ProductionPouringOrderCheckState QualityState { get; set; }

    public DateTime QualityTime { get; set; }

    public string? QualityRemark { get; set; }
}
