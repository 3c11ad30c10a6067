/*
 * A stored steel bar detail: its record, direction and server time.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class ProductionSteelBarRecordDetailDto : EntityDto<Guid>
{
    public Guid RecordId { get; set; }

    public int Direction { get; set; }

    public DateTime ServerTime { get; set; }
}
