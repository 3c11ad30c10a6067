/*
 * Submits one component at a time to the day, monthly or weekly plan and removes many ids per
 * call. The beam order call submits a monthly plan for a whole group at once.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// Day, monthly and weekly plans of components.
/// </summary>
public interface IProductionPlanAppService : IApplicationService
{
    Task SubmitPlanAsync(SubmitPlanInputDto input);

    Task DeleteManyPlanAsync(Guid[] ids);

    Task SubmitMonthlyPlanAsync(SubmitMonthlyPlanInputDto input);

    Task DeleteManyMonthlyPlanAsync(Guid[] ids);

    Task SubmitWeeklyPlanAsync(SubmitWeeklyPlanInputDto input);

    Task DeleteManyWeeklyPlanAsync(Guid[] ids);

    Task SubmitBeamOrderMonthlyPlanAsync(SubmitBeamOrderMonthlyPlanInputDto input);
}
