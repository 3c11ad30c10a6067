namespace Zalvotia.Ics.Production.Rebounds.Dtos;

/// <summary>
/// A record uploaded by a rebound hammer, with all its details and images.
/// </summary>
public class CreateUpdateProductionReboundRecordDto
{
    public string DeviceNo { get; set; }

    public Guid? OperatorUserId { get; set; }

    public Guid ComponentId { get; set; }

    public bool IsQualified { get; set; }

    public DateTime RecordTime { get; set; }

    public List<CreateUpdateProductionReboundRecordDetailDto> Details { get; set; } = new();

    public List<CreateUpdateProductionReboundRecordImageDto> Images { get; set; } = new();
}
