/*
 * Records the end and the start of framework for one component; both calls take the same
 * id-and-time input.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionFrameworkAppService : IApplicationService
{
    Task SubmitFrameworkEndAsync(SubmitFrameworkInputDto input);

    Task SubmitFrameworkStartAsync(SubmitFrameworkInputDto input);
}
