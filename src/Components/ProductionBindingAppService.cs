/*
 * Records the start and end of the binding step on a production component, and each action needs
 * its own permission. Start refuses a component whose binding has already ended. End refuses a
 * component whose binding never started, so the state can only move from not started to started to
 * ended. The caller supplies the time, and the user is taken from the current session.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Microsoft.Extensions.Localization;
using System;
using System.Threading.Tasks;
using Volo.Abp;

namespace Zalvotia.Ics.Production.Components;

public class ProductionBindingAppService : ProductionAppService, IProductionBindingAppService
{
    private readonly IProductionComponentRepository _repository;
    public ProductionBindingAppService(IProductionComponentRepository repository)
    {
        // Setting this resource makes L look up the CheckEndBinding and CheckNoStartBinding
        // messages in ProductionResource.
        LocalizationResource = typeof(ProductionResource);
        _repository = repository;
    }

    /// <summary>
    /// Calling start again before end overwrites the earlier start time and user.
    /// </summary>
    public virtual async Task SubmitBindingStartAsync(SubmitBindingInputDto input)
    {
        await CheckPolicyAsync("Production.Bindings.Start");
        var component = await _repository.GetAsync(input.Id);
        if (component.IsBindingEnd)
        {
            throw new UserFriendlyException(L["CheckEndBinding"]);
        }
        component.IsBinding = true;
        component.BindingTime = input.Time;
        component.BindingUserId = CurrentUser.Id;
        await _repository.UpdateAsync(component);
    }


    public virtual async Task SubmitBindingEndAsync(SubmitBindingInputDto input)
    {
        await CheckPolicyAsync("Production.Bindings.End");
        var component = await _repository.GetAsync(input.Id);
        if (!component.IsBinding)
        {
            throw new UserFriendlyException(L["CheckNoStartBinding"]);
        }
        component.IsBindingEnd = true;
        component.BindingEndTime = input.Time;
        component.BindingEndUserId = CurrentUser.Id;
        await _repository.UpdateAsync(component);
    }
}
