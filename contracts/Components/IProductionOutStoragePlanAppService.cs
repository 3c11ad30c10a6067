/*
 * Puts one component on the out-of-storage plan with a time and remark.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionOutStoragePlanAppService : IApplicationService
{
    Task SubmitAsync(ProductionOutStoragePlanSubmitDto input);
}
