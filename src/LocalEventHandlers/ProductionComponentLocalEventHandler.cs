/*
 * Reacts to each change event for a production component. It re-derives the component's state, and
 * when that state has moved it looks up the processes setting for the following step and publishes
 * a MessageCenterWxRecordEto on the distributed event bus. A component whose pouring has ended is
 * moved into spray curing. Once a component is curing, its planned pedestal is released when no
 * component still needs it. The static IsEnable switch gates all of this, and the entity and
 * pedestal are changed in place with no explicit update call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.MessageCenter.Records.Etos;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Infos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.Production.Plans;
using Microsoft.Extensions.Localization;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Features;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

/// <summary>
/// 生产构件本地事件处理器
/// </summary>
public class ProductionComponentLocalEventHandler(
    IProductionComponentRepository repository,
    IPrefabricationYardPedestalRepository pedestalRepository,
    IProductionProcessesSettingRepository processesSettingRepository,
    IProjectInfoRepository projectInfoRepository,
    IProductionLinePlanRepository linePlanRepository,
    IProductionPouringOrderRecordRepository pouringOrderRecordRepository,
    IDistributedEventBus distributedEventBus,
    IStringLocalizer<ProductionResource> l,
    IFeatureChecker featureChecker
    )
    : ILocalEventHandler<EntityChangedEventData<ProductionComponent>>
    , ITransientDependency
{
  
    /// <summary>
    /// Runs three steps in a fixed order, and each step reads what the previous one wrote to
    /// entity.CurrentState: state refresh and notification, then the move into spray curing, then
    /// pedestal release. A state set by the second step is not notified in this call, because the
    /// comparison in the first step has already run.
    /// </summary>
    public async Task HandleEventAsync(EntityChangedEventData<ProductionComponent> eventData)
    {
        // When disabled, nothing is recomputed or published and the entity is left as received.
        if (!IsEnable)
        {
            return;
        }

        var entity = eventData.Entity;

        var currentState = entity.GetCurrentState();
        // Only a real change notifies, so re-saving a component whose derived state equals the
        // stored one sends nothing.
        if (currentState != entity.CurrentState)
        {
            entity.CurrentState = currentState;
            // The setting looked up is the one for the step after the new state: a component that
            // just reached ProductionPouringFinish looks for the ProductionSprayCuring setting,
            // and a state with no mapping yields UnKnown.
            var nextProductionProcesses = GetNextProductionProcesses(entity.CurrentState);
            var processesSetting = await processesSettingRepository.FindAsync(_=>_.Processes==nextProductionProcesses);

            // A missing setting simply means no message is sent.
            await SendSmsAsync(entity, processesSetting);
        }

        // Covers components whose pouring has ended but whose curing is not yet recorded, and
        // skips IsXinBang components. The feature flag only decides whether the curing fields are
        // filled automatically, with the time set to now and the user copied from whoever ended
        // pouring; the state becomes ProductionSprayCuring either way.
        if (!entity.IsXinBang && entity.IsPouringEnd && !entity.IsSprayCuring)
        {
            var autoStart = await featureChecker.IsEnabledAsync("Ics.Production.SprayCuringAutoStart");
            if (autoStart)
            {
                entity.IsSprayCuring = true;
                entity.SprayCuringTime = DateTime.Now;
                entity.SprayCuringUserId = entity.PouringEndUserId;
            }
            entity.CurrentState = ProductionComponentCurrentState.ProductionSprayCuring;
        }

        // Reached by the step above and also by any later change to a component that is already
        // curing, so the pedestal check repeats on every such save.
        if (entity.CurrentState == ProductionComponentCurrentState.ProductionSprayCuring)
        {
            if (entity.PlanPedestalId != null)
            {
                // GetAsync throws when the pedestal id no longer exists, which aborts the handler.
                var planPedestal = await pedestalRepository.GetAsync(entity.PlanPedestalId.Value);
                // First case: the pedestal is held by this component directly, so it is freed at
                // once. The number in each Remark tells which of the three release paths freed the
                // pedestal.
                if (planPedestal.ComponentId==entity.Id)
                {
                    planPedestal.ComponentId = null;
                    planPedestal.ComponentCode = "";
                    planPedestal.State = PrefabricationYardPedestalState.Free;
                    planPedestal.Remark = $"ProductionComponentLocalEventHandler 3:{DateTime.Now}";
                }
                else
                {
                    // Otherwise a non-null ComponentId is matched against line plan ids, so the
                    // pedestal may be held by a plan that groups several components.
                    if (planPedestal.ComponentId != null)
                    {
                        var productionLinePlan = (await linePlanRepository.GetQueryableAsync())
                        .Where(_ => _.Id == planPedestal.ComponentId);

                        var plan = await linePlanRepository.AsyncExecuter.FirstOrDefaultAsync(productionLinePlan);
                        if (plan != null)
                        {
                            // Empty entries in ComponentIdArr are skipped; Guid.Parse throws on a
                            // malformed one, which fails the whole handler.
                            var componentIdArr = plan.ComponentIdArr.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse)
                             .Where(c => c != entity.Id).ToArray();
                            // Other components in the plan remain. For example, ComponentIdArr
                            // "a,b,c" with this entity as b leaves [a, c], and the pedestal is
                            // freed only if neither a nor c is still without spray curing.
                            if (componentIdArr.Any())
                            {
                                var query=await repository.GetQueryableAsync();

                                if (!await repository.AsyncExecuter.AnyAsync(query
                                    .Where(_=> componentIdArr.Contains(_.Id) &&  !_.IsSprayCuring)))
                                {
                                    planPedestal.ComponentId = null;
                                    planPedestal.ComponentCode = "";
                                    planPedestal.State = PrefabricationYardPedestalState.Free;
                                    planPedestal.Remark = $"ProductionComponentLocalEventHandler 1:{DateTime.Now}";
                                }
                            }
                            else
                            {
                                // No other component is listed, for example when ComponentIdArr
                                // holds only this entity's id, so nothing else can need the
                                // pedestal.
                                planPedestal.ComponentId = null;
                                planPedestal.ComponentCode = "";
                                planPedestal.State = PrefabricationYardPedestalState.Free;
                                planPedestal.Remark = $"ProductionComponentLocalEventHandler 2:{DateTime.Now}";
                            } 
                        }
                    }
                }
            }
         }
          
    }

    /// <summary>
    /// Publishes a message record only when the setting exists and names a message group; otherwise
    /// it returns before any query.
    /// </summary>
    private async Task SendSmsAsync(ProductionComponent entity, ProductionProcessesSetting? setting)
    {
        if (setting == null)
        {
            return;
        }

        if (!setting.MessageGroupId.HasValue)
        {
            return;
        }
        // GetAsync throws when the project is missing, and the message is then not published.
        var project = await projectInfoRepository.GetAsync(entity.ProjectId);
        // AlarmType is the localized text under the key "ProductionProcesses." plus the enum name,
        // e.g. "ProductionProcesses.ProductionSprayCuring", and ClientName carries the component
        // No.
        var sendRecord =
            new MessageCenterWxRecordEto
            {
                Module = "Production",
                TenantId = entity.TenantId,
                SourceData = "",
                ProjectName = project.Name,
                ClientName = entity.No,
                AlarmType = l["ProductionProcesses." + setting.Processes.ToString()],
                AlarmTime = DateTime.Now,
                GroupId = setting.MessageGroupId.Value,
            };
        await distributedEventBus.PublishAsync(
            sendRecord);
    }

    /// <summary>
    /// Maps a state to the step that follows it. ProductionSprayCuring leads on to
    /// ProductionPouringPlanTask and ProductionPouringOrder leads to its completion, while any
    /// state not listed, including those two targets, maps to UnKnown.
    /// </summary>
    private ProductionComponentCurrentState GetNextProductionProcesses(ProductionComponentCurrentState currentState)
    {
        switch (currentState)
        {
            case ProductionComponentCurrentState.ProductionPlan:
                return ProductionComponentCurrentState.ProductionPouringStart;
            case ProductionComponentCurrentState.ProductionPouringStart:
                return ProductionComponentCurrentState.ProductionPouringConcreteChack;
            case ProductionComponentCurrentState.ProductionPouringConcreteChack:
                return ProductionComponentCurrentState.ProductionVibration;
            case ProductionComponentCurrentState.ProductionVibration:
                return ProductionComponentCurrentState.ProductionSmooth;
            case ProductionComponentCurrentState.ProductionSmooth:
                return ProductionComponentCurrentState.ProductionSurfaceAcidPickling;
            case ProductionComponentCurrentState.ProductionSurfaceAcidPickling:
                return ProductionComponentCurrentState.ProductionExposedStoneWashing;
            case ProductionComponentCurrentState.ProductionExposedStoneWashing:
                return ProductionComponentCurrentState.ProductionExposedStoneProtection;
            case ProductionComponentCurrentState.ProductionExposedStoneProtection:
                return ProductionComponentCurrentState.ProductionPouringFinish;
            case ProductionComponentCurrentState.ProductionPouringFinish:
                return ProductionComponentCurrentState.ProductionSprayCuring;
            case ProductionComponentCurrentState.ProductionSprayCuring:
                return ProductionComponentCurrentState.ProductionPouringPlanTask;
            case ProductionComponentCurrentState.ProductionPouringOrder:
                return ProductionComponentCurrentState.ProductionPouringOrderCompletion;
            default:
                return ProductionComponentCurrentState.UnKnown;
        }
    }

    /// <summary>
    /// A process-wide switch read at the top of HandleEventAsync, so setting it to false affects
    /// every instance at once.
    /// </summary>
    public static bool IsEnable = true;
}
