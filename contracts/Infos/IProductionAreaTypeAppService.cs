/*
 * Area type service: the standard ABP CRUD using one DTO for both create and update, plus an
 * unpaged list call taking no filter.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Infos.Dtos;

namespace Zalvotia.Ics.Production.Infos;

public interface IProductionAreaTypeAppService :
    ICrudAppService<ProductionAreaTypeDto, Guid, ProductionAreaTypeGetListInput, CreateUpdateProductionAreaTypeDto, CreateUpdateProductionAreaTypeDto>
{
    Task<ListResultDto<ProductionAreaTypeDto>> GetAllListAsync();
}
