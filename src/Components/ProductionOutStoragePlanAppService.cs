/*
 * Marks a component as requested for removal from storage. SubmitAsync checks the create
 * permission, loads the component, refuses a second request, then records the request time and
 * remark and saves.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Components
{
    /// <summary>
    /// 出池管理应用服务
    /// </summary>
    public class ProductionOutStoragePlanAppService : ProductionAppService, IProductionOutStoragePlanAppService
    {
        private readonly IProductionComponentRepository _repository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="repository">预制构件仓储</param>
        public ProductionOutStoragePlanAppService(IProductionComponentRepository repository)
        {
            LocalizationResource = typeof(ProductionResource);

            this._repository = repository;
        }

        /// <summary>
        /// 申请出池
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitAsync(ProductionOutStoragePlanSubmitDto input)
        {
            // The permission check runs first, so a caller without the policy fails before any
            // component is read.
            await this.CheckPolicyAsync("Production.OutStorage.Create");

            // Throws when the id matches no component.
            var component = await this._repository.GetAsync(input.Id);

            // The flag makes the request one-time per component.
            if (component.IsOutStoragePlan)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsOutStoragePlan", component.No]);
            }

            // Only the flag, time and remark change; other component fields are saved as loaded.
            component.IsOutStoragePlan = true;
            component.OutStoragePlanTime = input.Time;
            component.OutStoragePlanRemark = input.Remark;

            await this._repository.UpdateAsync(component);
        }
    }
}
