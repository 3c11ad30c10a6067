/*
 * Read-only access to steel bar details, plus GetAllListAsync, which returns every detail of one
 * record and takes no paging input.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.SteelBars.Dtos;

namespace Zalvotia.Ics.Production.SteelBars;

public interface IProductionSteelBarRecordDetailAppService :
    IReadOnlyAppService<ProductionSteelBarRecordDetailDto, Guid, ProductionSteelBarRecordDetailGetListInput>
{
    Task<ListResultDto<ProductionSteelBarRecordDetailDto>> GetAllListAsync(Guid recordId);
}
