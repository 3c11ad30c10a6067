/*
 * Paging and sorting for steel bar details, optionally by record and direction.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class ProductionSteelBarRecordDetailGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? RecordId { get; set; }

    public int? Direction { get; set; }
}
