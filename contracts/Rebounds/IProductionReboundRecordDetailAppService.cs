/*
 * Read-only access to rebound details, plus GetAllListAsync, which returns every detail of one
 * record and takes no paging input.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Rebounds.Dtos;

namespace Zalvotia.Ics.Production.Rebounds;

public interface IProductionReboundRecordDetailAppService :
    IReadOnlyAppService<ProductionReboundRecordDetailDto, Guid, ProductionReboundRecordDetailGetListInput>
{
    Task<ListResultDto<ProductionReboundRecordDetailDto>> GetAllListAsync(Guid recordId);
}
