/*
 * Starts spray curing, optionally binding a steam curing unit, then ends it, each call for one
 * component.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionSprayCuringAppService : IApplicationService
{
    Task StartAsync(ProductionSprayCuringStartInputDto input);

    Task EndAsync(ProductionSprayCuringEndInputDto input);
}
