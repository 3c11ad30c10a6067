/*
 * Read-only get and paged list of rebound records; creation goes through
 * IProductionReboundDataAppService.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Rebounds.Dtos;

namespace Zalvotia.Ics.Production.Rebounds;

public interface IProductionReboundRecordAppService :
    IReadOnlyAppService<ProductionReboundRecordDto, Guid, ProductionReboundRecordGetListInput>
{
}
