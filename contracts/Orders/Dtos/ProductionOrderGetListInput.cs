/*
 * Paging, sorting and optional filters for listing production orders by project level, code and
 * numeric state.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Orders.Dtos;

public class ProductionOrderGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? ProjectId { get; set; }

    public Guid? UnitProjectId { get; set; }

    public Guid? PartProjectId { get; set; }

    /// <summary>
    /// Part of the code.
    /// </summary>
    public string? Code { get; set; }

    public int? State { get; set; }
}
