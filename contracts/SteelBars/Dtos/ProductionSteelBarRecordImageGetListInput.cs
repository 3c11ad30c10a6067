/*
 * Paging, sorting and optional filters for steel bar images by record, server time, index and
 * address.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class ProductionSteelBarRecordImageGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? RecordId { get; set; }

    public DateTime? ServerTime { get; set; }

    public int? Index { get; set; }

    /// <summary>
    /// Part of the image address.
    /// </summary>
    public string? Url { get; set; }
}
