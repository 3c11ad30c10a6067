using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class ProductionSteelBarRecordGetListInput : PagedAndSortedResultRequestDto
{
    public DateTime? RecordTime { get; set; }

    /// <summary>
    /// Part of the device number.
    /// </summary>
    public string? DeviceNo { get; set; }

    public int? RecordType { get; set; }
}
