/*
 * Returns, unpaged, the components of one storage, given the storage id, as full component DTOs.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionStorageAppService : IApplicationService
{
    Task<ListResultDto<ProductionComponentDto>> GetStorageComponentListAsync(Guid storageId);
}
