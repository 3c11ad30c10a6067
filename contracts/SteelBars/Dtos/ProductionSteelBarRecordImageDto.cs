/*
 * A stored steel bar image: its record, index, address and server time.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class ProductionSteelBarRecordImageDto : EntityDto<Guid>
{
    public Guid RecordId { get; set; }

    public int Index { get; set; }

    public string Url { get; set; }

    public DateTime ServerTime { get; set; }
}
