/*
 * Manages three planning states on a component, each with a submit that sets a flag and time and a
 * batch delete that clears them. The production plan also binds the component to a pedestal, marks
 * the pedestal used and copies the pedestal's production type code onto the component. The three
 * batch deletes share a pattern. They load the components by id, throw when none are found and
 * report every component number that fails a check. Only when all checks pass do they reset and
 * save the whole batch. Monthly plans cannot be removed while a weekly plan is set. The beam-order
 * method applies a monthly plan to every matching component through the single submit.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Components
{
    /// <summary>
    /// 计划管理服务
    /// </summary>
    public class ProductionPlanAppService : ProductionAppService, IProductionPlanAppService
    {
        private readonly IProductionComponentRepository _repository;
        private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
        /// <summary>
        /// Used only to copy a pedestal's production type code onto the planned component.
        /// </summary>
        private readonly IPrefabricationYardProductionTypeRepository _productionTypeRepository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="repository">预制构件仓储</param>
        /// <param name="pedestalRepository">台座仓储</param>
        /// <param name="productionTypeRepository">构件类型仓储</param>
        public ProductionPlanAppService(IProductionComponentRepository repository,
            IPrefabricationYardPedestalRepository pedestalRepository,
            IPrefabricationYardProductionTypeRepository productionTypeRepository)
        {
            LocalizationResource = typeof(ProductionResource);

            this._repository = repository;
            this._pedestalRepository = pedestalRepository;
            this._productionTypeRepository = productionTypeRepository;
        }

        /// <summary>
        /// 计划-提交
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitPlanAsync(SubmitPlanInputDto input)
        {
            // Throws when the id matches no component.
            var component = await this._repository.GetAsync(input.Id);

            // Checks run in order (already planned, already stored, pedestal missing) and all
            // happen before anything is written.
            if (component.IsPlan)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsPlan", component.No]);
            }

            if (component.IsInStorage)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", component.No]);
            }

            // A pedestal is required here, so a submitted plan always has PlanPedestalId set.
            if (!input.PedestalId.HasValue)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanPedestalIdCanNoEmpty"]);
            }

            // 更新台座id
            var pedestal = await this._pedestalRepository.GetAsync(input.PedestalId.Value);

            if (pedestal != null)
            {
                // The plan always takes the first slot (ComponentId), replacing whatever is there,
                // and sets the state to Used; the second slot is left as it is.
                pedestal.ComponentId = component.Id;
                pedestal.ComponentCode = component.No;
                pedestal.State = PrefabricationYardPedestalState.Used;

                // The pedestal is saved before the component is changed.
                await this._pedestalRepository.UpdateAsync(pedestal);

                // The component's type code is taken from the pedestal's production type when it
                // has one; otherwise component.Type keeps its value.
                if (pedestal.ProductionTypeId.HasValue)
                {
                    var type = await this._productionTypeRepository.GetAsync(pedestal.ProductionTypeId.Value);

                    if (type != null)
                    {
                        component.Type = type.Code;
                    }
                }
            }

            component.IsPlan = true;
            component.PlanTime = input.Time;
            component.PlanRemark = input.Remark;
            // The planned pedestal also becomes the component's current pedestal.
            component.PlanPedestalId = input.PedestalId;
            component.PedestalId = input.PedestalId;

            await this._repository.UpdateAsync(component);
        }

        /// <summary>
        /// 计划-批量删除
        /// </summary>
        /// <param name="ids">主键id列表</param>
        public virtual async Task DeleteManyPlanAsync(Guid[] ids)
        {
            // Ids that match no component are skipped silently, so only found components are
            // checked and reset.
            var items = await this._repository.GetListAsync(x => ids.Contains(x.Id));

            // For example, when every id is unknown the list is empty and the call fails without
            // changing anything.
            if (items == null || items.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentCanNotEmpty"]);
            }

            // Every unplanned component is named, not just the first: if A and C are unplanned the
            // message gets "A, C", and nothing is reset.
            if (items.Any(x => !x.IsPlan))
            {
                var sb = new StringBuilder();

                foreach (var item in items.Where(x => !x.IsPlan))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(item.No);
                }

                throw new UserFriendlyException(L["ProductionComponentPlanCheckNoIsPlan", sb.ToString()]);
            }

            // Stored components cannot be unplanned; one stored item blocks the whole batch.
            if (items.Any(x => x.IsInStorage))
            {
                var sb = new StringBuilder();

                foreach (var item in items.Where(x => x.IsInStorage))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(item.No);
                }

                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", sb.ToString()]);
            }

            // PlanTime goes back to DateTime.MinValue and the remark to an empty string. Only the
            // component's fields are cleared; the pedestal record updated at submit is not changed
            // here.
            foreach (var item in items)
            {
                item.IsPlan = false;
                item.PlanTime = DateTime.MinValue;
                item.PlanRemark = "";
                item.PlanPedestalId = null;
                item.PedestalId = null;
            }

            // One batch update, reached only after all checks pass.
            await this._repository.UpdateManyAsync(items);
        }

        /// <summary>
        /// 月计划-提交
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitMonthlyPlanAsync(SubmitMonthlyPlanInputDto input)
        {
            var component = await this._repository.GetAsync(input.Id);

            // A duplicate monthly submit is reported with the same message key as a duplicate
            // production plan.
            if (component.IsMonthlyPlan)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsPlan", component.No]);
            }

            // Only IsMonthlyPlan is checked, so this is independent of the production-plan and
            // in-storage flags.
            component.IsMonthlyPlan = true;
            component.MonthlyPlanTime = input.Time;

            await this._repository.UpdateAsync(component);
        }

        /// <summary>
        /// 月计划-批量删除
        /// </summary>
        /// <param name="ids">主键id列表</param>
        public virtual async Task DeleteManyMonthlyPlanAsync(Guid[] ids)
        {
            var items = await this._repository.GetListAsync(x => ids.Contains(x.Id));

            // Nothing is changed when no id matches a component.
            if (items == null || items.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentMonthlyPlanCanNotEmptyMessage"]);
            }

            // Numbers here are joined with "," and no space, so unplanned A and C give "A,C".
            if (items.Any(x => !x.IsMonthlyPlan))
            {
                var sb = new StringBuilder();

                foreach (var item in items.Where(x => !x.IsMonthlyPlan))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(item.No);
                }

                throw new UserFriendlyException(L["ComponentIsNotMonthlyPlan", sb.ToString()]);
            }

            // A weekly plan blocks removal of the monthly plan, so weekly plans must be deleted
            // first.
            if (items.Any(x => x.IsWeeklyPlan))
            {
                var sb = new StringBuilder();

                foreach (var item in items.Where(x => x.IsWeeklyPlan))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(item.No);
                }

                throw new UserFriendlyException(L["ComponentIsWeeklyPlan", sb.ToString()]);
            }

            // MonthlyPlanTime is cleared to null, unlike the production plan's DateTime.MinValue
            // reset.
            foreach (var item in items)
            {
                item.IsMonthlyPlan = false;
                item.MonthlyPlanTime = null;
            }

            await this._repository.UpdateManyAsync(items);
        }

        /// <summary>
        /// 周计划-提交
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitWeeklyPlanAsync(SubmitWeeklyPlanInputDto input)
        {
            var component = await this._repository.GetAsync(input.Id);

            // Only IsWeeklyPlan is checked, so a component can be weekly-planned without a monthly
            // plan.
            if (component.IsWeeklyPlan)
            {
                throw new UserFriendlyException(L["ProductionComponentIsWeeklyPlan", component.No]);
            }

            component.IsWeeklyPlan = true;
            component.WeeklyPlanTime = input.Time;

            await this._repository.UpdateAsync(component);
        }

        /// <summary>
        /// 周计划-批量删除
        /// </summary>
        /// <param name="ids">主键id列表</param>
        public virtual async Task DeleteManyWeeklyPlanAsync(Guid[] ids)
        {
            var items = await this._repository.GetListAsync(x => ids.Contains(x.Id));

            // Nothing is changed when no id matches a component.
            if (items == null || items.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentWeeklyPlanCanNotEmptyMessage"]);
            }

            // Every component not on a weekly plan is listed, joined with "," and no space, and
            // nothing is reset.
            if (items.Any(x => !x.IsWeeklyPlan))
            {
                var sb = new StringBuilder();

                foreach (var item in items.Where(x => !x.IsWeeklyPlan))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(item.No);
                }

                throw new UserFriendlyException(L["ComponentIsNotWeeklyPlan", sb.ToString()]);
            }

            // Clears the flag and time; monthly plan fields are untouched.
            foreach (var item in items)
            {
                item.IsWeeklyPlan = false;
                item.WeeklyPlanTime = null;
            }

            await this._repository.UpdateManyAsync(items);
        }

        /// <summary>
        /// 根据梁令设定月计划
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitBeamOrderMonthlyPlanAsync(SubmitBeamOrderMonthlyPlanInputDto input)
        {
            // Selects every component of the project with the given straddle type and beam order.
            var query = (await this._repository.GetQueryableAsync())
                .Where(_ => _.ProjectId == input.ProjectId
                             && _.StraddleType == input.StraddleType
                             && _.BeamOrder == input.BeamOrder);

            // Runs the filtered query asynchronously through the repository's executer; no match
            // yields an empty list and the method does nothing.
            var items = await this._repository.AsyncExecuter.ToListAsync(query);

            // Each component goes through SubmitMonthlyPlanAsync, so it is loaded and saved again
            // one by one. The first component already on a monthly plan throws and stops the loop,
            // and those before it have already passed through UpdateAsync.
            foreach (var item in items)
            {
                await this.SubmitMonthlyPlanAsync(new SubmitMonthlyPlanInputDto()
                {
                    Id = item.Id,
                    Time = input.PlanTime
                });
            }
        }

    }
}
