using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

/// <summary>
/// One check of a pouring order: who set which state at which step.
/// </summary>
public class ProductionPouringOrderCheckRecordDto : EntityDto<Guid>
{
    public Guid RecordId { get; set; }

    public Guid UserId { get; set; }

    public DateTime Time { get; set; }

    public ProductionPouringOrderCheckState State { get; set; }

    public ProductionPouringOrderStep Step { get; set; }
}
