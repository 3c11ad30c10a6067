/*
 * Records the start and end of pouring on a production component. Each step is gated by its own
 * permission and by a state check on the component, and each stamps the input time and the current
 * user. Starting is refused once pouring has ended, and ending is refused until pouring has
 * started. Ending also returns the planned pedestal to its default state, unless the component is
 * flagged IsXinBang or the pedestal no longer holds it.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AutoMapper;

namespace Zalvotia.Ics.Production.Components;

public class ProductionPouringAppService : ProductionAppService, IProductionPouringAppService
{
    private readonly IProductionComponentRepository _repository;
    private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
    private readonly IProductionLinePlanRepository _linePlanRepository;

    public ProductionPouringAppService(
        IProductionComponentRepository repository,
        IPrefabricationYardPedestalRepository pedestalRepository,
        IProductionLinePlanRepository linePlanRepository
        )
    {
        LocalizationResource=typeof(ProductionResource);
        _repository = repository;
        _pedestalRepository = pedestalRepository;
        _linePlanRepository = linePlanRepository;   
    }
    /// <summary>
    /// 开始
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public virtual async Task StartAsync(SubmitPouringInputDto input)
    {
        // CheckPolicyAsync throws if the current user lacks the permission, so nothing is loaded
        // or changed without it.
        await CheckPolicyAsync("Production.Pourings.Start");
        var entity = await _repository.GetAsync(input.Id);
        // Only a finished pour blocks a start; starting again while pouring is under way
        // overwrites the recorded start time and user.
        if (entity.IsPouringEnd)
        {
            throw new UserFriendlyException(L["CheckIsPouringEnd"]);
        }
        entity.IsPouring = true;
        entity.PouringTime = input.Time;
        entity.PouringUserId = CurrentUser.Id;
        await _repository.UpdateAsync(entity);
    }
    /// <summary>
    /// 结束
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public virtual async Task EndAsync(SubmitPouringInputDto input)
    {
        await CheckPolicyAsync("Production.Pourings.End");
        var component = await _repository.GetAsync(input.Id);

        // End does not check IsPouringEnd, so ending twice overwrites the end time and user.
        if (!component.IsPouring)
        {
            throw new UserFriendlyException(L["CheckNoPouringStart"]);
        }
        component.IsPouringEnd = true;
        component.PouringEndTime = input.Time;
        component.PouringEndUserId = CurrentUser.Id;
        await _repository.UpdateAsync(component);

        // IsXinBang components keep their planned pedestal; for all others the pedestal is freed
        // once pouring ends.
        if (!component.IsXinBang)
        {
            //解除
            if (component.PlanPedestalId != null)
            {
                var pedestal=await _pedestalRepository.GetAsync(component.PlanPedestalId.Value);
                // The bed is cleared only while it still holds this component.
                if(pedestal.ComponentId == component.Id)
                {
                    pedestal.ComponentId = null;
                    pedestal.ComponentCode = "";
                    // Resetting the id, the code and the state together returns the pedestal to
                    // its unoccupied form; the code becomes an empty string, not null.
                    pedestal.State = PrefabricationYardPedestalState.Default;
                    await _pedestalRepository.UpdateAsync(pedestal);
                }
            }
        }
    }
}
