/*
 * Component type service: the standard ABP CRUD over type info DTOs, plus an unpaged list call
 * keyed by part project id.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionComponentTypeInfoAppService :
    ICrudAppService<ProductionComponentTypeInfoDto, Guid, ProductionComponentTypeInfoGetListInput, CreateProductionComponentTypeInfoDto, UpdateProductionComponentTypeInfoDto>
{
    Task<ListResultDto<ProductionComponentTypeInfoDto>> GetAllListAsync(Guid partProjectId);
}
