/*
 * Paged and sorted query for order lines, with optional order, beam order and straddle type
 * members.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Orders.Dtos;

public class ProductionOrderDetailGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? OrderId { get; set; }

    public string? BeamOrder { get; set; }

    public string? StraddleType { get; set; }
}
