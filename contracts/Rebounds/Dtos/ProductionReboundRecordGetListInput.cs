/*
 * Paging, sorting and optional filters for rebound records by device number, operator, component
 * and qualification result.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Rebounds.Dtos;

public class ProductionReboundRecordGetListInput : PagedAndSortedResultRequestDto
{
    public string? DeviceNo { get; set; }

    public Guid? OperatorUserId { get; set; }

    public Guid? ComponentId { get; set; }

    public bool? IsQualified { get; set; }
}
