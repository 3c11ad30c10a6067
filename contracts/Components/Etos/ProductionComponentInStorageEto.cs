using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components.Etos;

/// <summary>
/// Published when a component has been put into storage.
/// </summary>
public class ProductionComponentInStorageEto
{
    public Guid? TenantId { get; set; }

    public ProductionComponentDto Component { get; set; }
}
