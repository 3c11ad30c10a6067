namespace Zalvotia.Ics.Production.SteelBars.Dtos;

/// <summary>
/// A record uploaded by a steel bar scanner, with all its details and images.
/// </summary>
public class CreateUpdateProductionSteelBarRecordDto
{
    public string DeviceNo { get; set; }

    public int RecordType { get; set; }

    public Guid ComponentId { get; set; }

    public DateTime RecordTime { get; set; }

    public List<CreateUpdateProductionSteelBarRecordDetailDto> Details { get; set; } = new();

    public List<CreateUpdateProductionSteelBarRecordImageDto> Images { get; set; } = new();
}
