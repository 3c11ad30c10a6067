/*
 * Read-only get and paged list of steel bar records; uploads go through
 * IProductionSteelBarDataAppService.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.SteelBars.Dtos;

namespace Zalvotia.Ics.Production.SteelBars;

public interface IProductionSteelBarRecordAppService :
    IReadOnlyAppService<ProductionSteelBarRecordDto, Guid, ProductionSteelBarRecordGetListInput>
{
}
