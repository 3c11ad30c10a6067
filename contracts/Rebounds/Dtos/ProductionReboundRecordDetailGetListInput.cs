/*
 * Paging and sorting for rebound details, optionally limited to one record.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Rebounds.Dtos;

public class ProductionReboundRecordDetailGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? RecordId { get; set; }
}
