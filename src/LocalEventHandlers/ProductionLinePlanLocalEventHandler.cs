/*
 * Cleans up after a production line plan that has been soft-deleted. When an entity-changed event
 * arrives for a deleted plan, the handler parses the plan's component ids and loads those
 * components. For each component it removes the linked pouring order record and inspection
 * binding, if the component's flags say they exist. It then resets the component and frees the
 * pedestal the plan occupied. Plans that are not deleted are ignored.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Inspections;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.ObjectMapping;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

public class ProductionLinePlanLocalEventHandler :
    ILocalEventHandler<EntityChangedEventData<ProductionLinePlan>>,
    ITransientDependency
{
    /// <summary>
    /// Process-wide switch shared by every instance; setting it to false makes each event a no-op
    /// until it is set back.
    /// </summary>
    public static bool IsEnable = true;
    protected readonly IAbpLazyServiceProvider LazyServiceProvider;

    /// <summary>
    /// Each repository property is resolved through the lazy provider on access, so nothing is
    /// resolved for events that return early.
    /// </summary>
    protected IProductionComponentRepository ComponentRepository => LazyServiceProvider.GetRequiredService<IProductionComponentRepository>();

    protected IProductionPouringOrderRecordRepository PouringOrderRecordRepository => LazyServiceProvider.GetRequiredService<IProductionPouringOrderRecordRepository>();

    protected IProductionInspectionBindingRepository InspectionBindingRepository => LazyServiceProvider.GetRequiredService<IProductionInspectionBindingRepository>();
    protected IPrefabricationYardPedestalRepository PedestalRepository => LazyServiceProvider.GetRequiredService<IPrefabricationYardPedestalRepository>();

    public ProductionLinePlanLocalEventHandler(
        IAbpLazyServiceProvider lazyServiceProvider)
    {
        LazyServiceProvider = lazyServiceProvider;
    }

    public async Task HandleEventAsync(EntityChangedEventData<ProductionLinePlan> eventData)
    {
        // Returns before reading the entity, so with the switch off nothing is loaded or changed.
        if (!IsEnable) return;
        var plan = eventData.Entity;
        if (plan.IsDeleted)
        {
            // ComponentIdArr is a comma-separated list of GUIDs; empty entries are skipped, a
            // malformed entry makes Guid.Parse throw, aborting the whole handler.
            var componentIdArr = plan.ComponentIdArr.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToArray();
            // Ids that match no component are silently dropped, so the loop only sees components
            // that exist.
            var components = await ComponentRepository.GetListAsync(_ => componentIdArr.Contains(_.Id));
            foreach (var component in components)
            {
                if (component.IsPouringOrder)
                {
                    // Only the first record found for the component is deleted; any further
                    // records with the same ComponentId remain.
                    var pouringOrder = await PouringOrderRecordRepository.FirstOrDefaultAsync(_ => _.ComponentId == component.Id);
                    if (pouringOrder != null)
                    {
                        await PouringOrderRecordRepository.DeleteAsync(pouringOrder);
                    }
                }

                if (component.IsBindingEnd)
                {
                    var inspection = await InspectionBindingRepository.FirstOrDefaultAsync(_ => _.ComponentId == component.Id);
                    if (inspection != null)
                    {
                        await InspectionBindingRepository.DeleteAsync(inspection);
                    }
                }
                // Runs for every loaded component, whether or not either flag was set.
                component.ResetInit();
            }

            // A plan without a pedestal skips this step; GetAsync throws when the id matches no
            // pedestal.
            if (plan.PedestalId != null)
            {
                var pedestal = await PedestalRepository.GetAsync(plan.PedestalId.Value);
                pedestal.ComponentId = null;
                pedestal.ComponentCode = "";
                pedestal.State = PrefabricationYardPedestalState.Free;
                // Stamps the handler name and local time so the release can be traced on the
                // pedestal.
                pedestal.Remark = $"{nameof(ProductionLinePlanLocalEventHandler)}:{DateTime.Now}";
            }
        }
    }
}
