/*
 * Copies shared fields of a component type onto every production component that uses it whenever
 * the type changes, and refuses the change while any of those components is already planned.
 * Services are resolved through the lazy provider on first access instead of being injected, and
 * the static IsEnable flag turns the whole handler off.
 */
using System;
using Volo.Abp.DependencyInjection;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.Inspections;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Volo.Abp;
using Volo.Abp.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

/// <summary>
/// 生产构件类型本地事件处理器
/// </summary>
public class ProductionComponentTypeInfoLocalEventHandler(IAbpLazyServiceProvider lazyServiceProvider)
    : ILocalEventHandler<EntityChangedEventData<ProductionComponentTypeInfo>>
    , ITransientDependency
{
    protected readonly IAbpLazyServiceProvider LazyServiceProvider = lazyServiceProvider;
    private IStringLocalizer<ProductionResource> L => LazyServiceProvider.GetRequiredService<IStringLocalizer<ProductionResource>>();
    /// <summary>
    /// 生产构件仓储
    /// </summary>
    protected IProductionComponentRepository ComponentRepository => LazyServiceProvider.GetRequiredService<IProductionComponentRepository>();
    protected IProductionPouringOrderRecordRepository PouringOrderRecordRepository => LazyServiceProvider.GetRequiredService<IProductionPouringOrderRecordRepository>();
    protected IProductionInspectionBindingRepository InspectionBindingRepository => LazyServiceProvider.GetRequiredService<IProductionInspectionBindingRepository>();
    protected IPrefabricationYardPedestalRepository PedestalRepository=> LazyServiceProvider.GetRequiredService<IPrefabricationYardPedestalRepository>();

    /// <summary>
    /// The components are loaded and changed in place, and no update call is made here.
    /// </summary>
    public async Task HandleEventAsync(EntityChangedEventData<ProductionComponentTypeInfo> eventData)
    {
        if (!IsEnable)
        {
            return;
        }

        var entity = eventData.Entity;
        var list = await ComponentRepository.GetListAsync(_=>_.TypeInfoId==entity.Id);
        // A type that no component uses needs neither the check nor the copy.
        if (list == null || list.Count < 1)
        {
            return;
        }

        // All or nothing: one planned component blocks the copy for all of them. For example,
        // components A (planned), B and C yield a message listing "A", and B and C are left
        // untouched. The exception propagates out of the handler carrying the localized message,
        // with the planned numbers joined by commas.
        if (list.Any(c => c.IsPlan))
        {
            var plannedNos = list.Where(c => c.IsPlan).Select(c => c.No).ToArray();
            throw new UserFriendlyException(L["ProductionComponentTypeInfoDeleteCheckMessage",
                string.Join(",", plannedNos)]);
        }

        foreach (var component in list)
        {
            // Null fields on the type become empty strings on the component.
            component.BeamOrder = entity.BeamOrder ?? "";
            component.StraddleType = entity.StraddleType ?? "";
            component.Remark = entity.Remark ?? "";
            // Extra properties are merged, not replaced: keys from the type overwrite the same
            // keys on the component, and keys that only the component has are kept.
            component.ExtraProperties ??= new ExtraPropertyDictionary();
            if (entity.ExtraProperties != null)
            {
                foreach (var item in entity.ExtraProperties)
                {
                    component.SetProperty(item.Key, item.Value);
                }
            }
        }
    }

    /// <summary>
    /// Shared across all instances; false skips the handler entirely.
    /// </summary>
    public static bool IsEnable = true;
}
