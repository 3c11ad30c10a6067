/*
 * Area service: the standard ABP CRUD with one DTO for both create and update, plus an unpaged
 * list call taking no filter.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Infos.Dtos;

namespace Zalvotia.Ics.Production.Infos;

public interface IProductionAreaAppService :
    ICrudAppService<ProductionAreaDto, Guid, ProductionAreaGetListInput, CreateUpdateProductionAreaDto, CreateUpdateProductionAreaDto>
{
    Task<ListResultDto<ProductionAreaDto>> GetAllListAsync();
}
