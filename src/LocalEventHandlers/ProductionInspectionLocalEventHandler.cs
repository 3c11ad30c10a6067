/*
 * Updates a production component from its inspection records when one of them changes. It chooses,
 * per inspection type, which completion flags to set or clear, then writes the record's type into
 * the component's inspection step.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

/// <summary>
/// 通用检验本地事件处理器
/// </summary>
public class ProductionInspectionLocalEventHandler(
    IProductionComponentRepository componentRepository)
    : ILocalEventHandler<EntityChangedEventData<ProductionInspection>>
    , ITransientDependency
{
    public async Task HandleEventAsync(EntityChangedEventData<ProductionInspection> eventData)
    {
        var entity = eventData.Entity;
        // A record whose component cannot be found is ignored and nothing changes.
        var component =await componentRepository.FirstOrDefaultAsync(_=>_.Id==entity.ComponentId);
        if (component == null)
        {
            return;
        }

        switch (entity.Type)
        {
            case ProductionInspectionType.Binding:
                // Binding end depends only on deletion, not on the result: any non-deleted record
                // sets it, and a deletion clears the flag but leaves the old end time and user in
                // place.
                component.IsBindingEnd = !entity.IsDeleted;
                if (component.IsBindingEnd)
                {
                    component.BindingEndTime = entity.RecordTime;
                    component.BindingEndUserId = entity.CreatorId;
                }
                break;

            case ProductionInspectionType.FrameWork:
                if (entity.IsDeleted)
                {
                    // Deletion clears only the end flag and keeps the start and end times.
                    component.IsFrameworkEnd = false;
                }
                else if (entity.State == ProductionInspectionState.Qualified)
                {
                    // The first qualified record wins, so later qualified records keep the earlier
                    // end time and user.
                    if (!component.IsFrameworkEnd)
                    {
                        component.IsFrameworkEnd = true;
                        component.FrameworkEndTime = entity.RecordTime;
                        component.FrameworkEndUserId = entity.CreatorId;
                    }
                }
                else
                {
                    // 不合格时清除安装结束状态
                    component.IsFramework = false;
                    // A failed result resets framework start and end to their default values, so
                    // the framework step starts over.
                    component.FrameworkTime = default;
                    component.FrameworkUserId = default;
                    component.IsFrameworkEnd = false;
                    component.FrameworkEndTime = default;
                    component.FrameworkEndUserId = default;
                }
                break;

            // End and painting inspections change no flags here; they only move InspectionStep
            // below.
            case ProductionInspectionType.EndInspection:
                break;

            case ProductionInspectionType.Painting:
                break;
        }

        // 全部更新后回写 InspectionStep
        component.InspectionStep = entity.Type;
    }
}
