using Volo.Abp.ObjectExtending;

namespace Zalvotia.Ics.Production.Orders.Dtos;

/// <summary>
/// The members an import may overwrite on an existing order line; the extra properties go to the
/// component type.
/// </summary>
public class UpdateProductionOrderDetailDto : ExtensibleObject
{
    public Guid TypeInfoId { get; set; }

    public string BeamOrder { get; set; }

    public string StraddleType { get; set; }

    public string Remark { get; set; }

    public int Count { get; set; }
}
