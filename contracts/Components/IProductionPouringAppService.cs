/*
 * Starts and ends pouring of one component; both calls share the id-and-time input.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionPouringAppService : IApplicationService
{
    Task StartAsync(SubmitPouringInputDto input);

    Task EndAsync(SubmitPouringInputDto input);
}
