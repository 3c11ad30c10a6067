using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Rebounds.Dtos;

/// <summary>
/// One measuring area of a rebound test with its readings.
/// </summary>
public class ProductionReboundRecordDetailDto : EntityDto<Guid>
{
    public Guid RecordId { get; set; }

    public int Index { get; set; }

    public string[] Values { get; set; }
}
