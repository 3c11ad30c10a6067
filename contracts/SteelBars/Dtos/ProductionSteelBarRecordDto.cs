using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.SteelBars.Dtos;

/// <summary>
/// A steel bar scan of a component.
/// </summary>
public class ProductionSteelBarRecordDto : EntityDto<Guid>
{
    public string DeviceNo { get; set; }

    public int RecordType { get; set; }

    public Guid ComponentId { get; set; }

    public ProductionComponentDto Component { get; set; }

    public DateTime RecordTime { get; set; }

    /// <summary>
    /// When the server received the record.
    /// </summary>
    public DateTime ServerTime { get; set; }
}
