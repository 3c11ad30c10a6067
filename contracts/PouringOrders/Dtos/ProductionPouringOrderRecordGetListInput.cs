/*
 * Paging, sorting and optional filters for pouring order lists: project, the three check states,
 * the production flag and the kind of check list requested.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

public class ProductionPouringOrderRecordGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? ProjectId { get; set; }

    /// <summary>
    /// Overall state; QualityState and SecurityState filter the two checks independently.
    /// </summary>
    public ProductionPouringOrderCheckState? State { get; set; }

    public ProductionPouringOrderCheckState? QualityState { get; set; }

    public ProductionPouringOrderCheckState? SecurityState { get; set; }

    public bool? IsProduction { get; set; }

    /// <summary>
    /// Which check list the orders are asked for.
    /// </summary>
    public ProductionPouringOrderQueryType? QueryType { get; set; }
}
