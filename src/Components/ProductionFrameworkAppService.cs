/*
 * Records when framework work on a production component starts and ends. Each submit method checks
 * a permission policy, loads the component by id, checks its framework flag, stamps the time and
 * current user, and saves it. Ending requires that starting was recorded first, and starting is
 * refused once it has been recorded.
 */
using Volo.Abp.Domain.Repositories;
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components.Dtos;
using Volo.Abp;

namespace Zalvotia.Ics.Production.Components
{
    public class ProductionFrameworkAppService : ProductionAppService, IProductionFrameworkAppService
    {
        /// <summary>
        /// Loads and saves the components that both submit methods change.
        /// </summary>
        private readonly IProductionComponentRepository _repository;


        public ProductionFrameworkAppService(IProductionComponentRepository repository)
        {
            // Makes the L[...] lookups in the error messages resolve against the production
            // resource.
            LocalizationResource = typeof(Localization.ProductionResource);
            _repository = repository;
        }


        /// <summary>
        /// 架子结束
        /// </summary>
        public virtual async Task SubmitFrameworkEndAsync(SubmitFrameworkInputDto input)
        {
            await CheckPolicyAsync("Production.Frameworks.End");
            var component = await _repository.GetAsync(input.Id);

            // Ending is allowed only after the start step has set IsFramework, otherwise the user
            // gets a warning-level error.
            if (!component.IsFramework) throw new UserFriendlyException(L["CheckNoFrameworkStart"], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);

            component.IsFrameworkEnd = true;
            // The end time comes from the caller's input, not from the server clock.
            component.FrameworkEndTime = input.Time;
            component.FrameworkEndUserId = CurrentUser.Id;

            await _repository.UpdateAsync(component);
        }


        /// <summary>
        /// 架子开始
        /// </summary>
        public virtual async Task SubmitFrameworkStartAsync(SubmitFrameworkInputDto input)
        {
            await CheckPolicyAsync("Production.Frameworks.Start");

            var component = await _repository.GetAsync(input.Id);

            // A second start is rejected, and the component's No is passed into the localized
            // message.
            if (component.IsFramework) throw new UserFriendlyException(L["CheckFrameworkStart", component.No], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);

            component.IsFramework = true;
            // The start time also comes from the input, while the user is taken from the current
            // session.
            component.FrameworkTime = input.Time;
            component.FrameworkUserId = CurrentUser.Id;

            await _repository.UpdateAsync(component);
        }
    }
}
