/*
 * Records the start and the end of binding for one component; both calls take the same id-and-time
 * input.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionBindingAppService : IApplicationService
{
    Task SubmitBindingStartAsync(SubmitBindingInputDto input);

    Task SubmitBindingEndAsync(SubmitBindingInputDto input);
}
