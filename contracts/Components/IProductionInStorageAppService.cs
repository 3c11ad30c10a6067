/*
 * Submits one component into storage; the other two calls add a component to a gantry's current
 * list and read that list back by gantry id.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionInStorageAppService : IApplicationService
{
    Task SubmitAsync(ProductionInStorageSubmitDto input);

    Task<ProductionInStorageCurrentComponentDto> AddCurrentComponentAsync(ProductionOutStorageCurrentComponentInputDto input);

    Task<ProductionInStorageCurrentComponentDto> GetCurrentComponentAsync(Guid gantryId);
}
