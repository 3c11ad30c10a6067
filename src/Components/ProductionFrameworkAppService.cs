using Volo.Abp.Domain.Repositories;
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components.Dtos;
using Volo.Abp;

namespace Zalvotia.Ics.Production.Components
{
    public class ProductionFrameworkAppService : ProductionAppService, IProductionFrameworkAppService
    {
        private readonly IProductionComponentRepository _repository;


        public ProductionFrameworkAppService(IProductionComponentRepository repository)
        {
            LocalizationResource = typeof(Localization.ProductionResource);
            _repository = repository;
        }


        /// <summary>
        /// 架子结束
        /// </summary>
        public virtual async Task SubmitFrameworkEndAsync(SubmitFrameworkInputDto input)
        {
            await CheckPolicyAsync("Production.Frameworks.End");
            var c = await _repository.GetAsync(input.Id);

            if (!c.IsFramework) throw new UserFriendlyException(L["CheckNoFrameworkStart"], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);

            c.IsFrameworkEnd = true;
            c.FrameworkEndTime = input.Time;
            c.FrameworkEndUserId = CurrentUser.Id;

            await _repository.UpdateAsync(c);
        }


        /// <summary>
        /// 架子开始
        /// </summary>
        public virtual async Task SubmitFrameworkStartAsync(SubmitFrameworkInputDto input)
        {
            await CheckPolicyAsync("Production.Frameworks.Start");

            var c = await _repository.GetAsync(input.Id);

            if (c.IsFramework) throw new UserFriendlyException(L["CheckFrameworkStart", c.No], logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);

            c.IsFramework = true;
            c.FrameworkTime = input.Time;
            c.FrameworkUserId = CurrentUser.Id;

            await _repository.UpdateAsync(c);
        }
    }
}
