using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Orders.Dtos;

/// <summary>
/// An order line; beam order, straddle type, remark and extra properties come from its component type.
/// </summary>
public class ProductionOrderDetailDto : ExtensibleEntityDto<Guid>
{
    public Guid OrderId { get; set; }

    public Guid TypeInfoId { get; set; }

    public string BeamOrder { get; set; }

    public string StraddleType { get; set; }

    public string Remark { get; set; }

    public int Count { get; set; }
}
