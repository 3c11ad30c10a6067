using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Rebounds.Dtos;

/// <summary>
/// A rebound hammer test of a component.
/// </summary>
public class ProductionReboundRecordDto : EntityDto<Guid>
{
    public string DeviceNo { get; set; }

    public Guid? OperatorUserId { get; set; }

    public Guid ComponentId { get; set; }

    public ProductionComponentDto Component { get; set; }

    public bool IsQualified { get; set; }

    public DateTime RecordTime { get; set; }

    /// <summary>
    /// When the server received the record.
    /// </summary>
    public DateTime ServerTime { get; set; }
}
