/*
 * Keeps a production component's binding fields in step with its binding inspection record
 * whenever that record changes, and sets the component's inspection step to Binding in every
 * branch.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Inspections;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

public class ProductionInspectionBindingLocalEventHandler(
    IProductionComponentRepository componentRepository)
    : ILocalEventHandler<EntityChangedEventData<ProductionInspectionBinding>>
    , ITransientDependency
{
    /// <summary>
    /// A record whose component cannot be found is ignored.
    /// </summary>
    public async Task HandleEventAsync(EntityChangedEventData<ProductionInspectionBinding> eventData)
    {
        var entity = eventData.Entity;
        var component =await componentRepository.FirstOrDefaultAsync(_=>_.Id==entity.ComponentId);
        if (component==null)
        {
            return;
        }

        // Deletion is tested first, so removing even a qualified record takes back the binding
        // end.
        if (entity.IsDeleted)
        {
            component.IsBindingEnd = false;
            component.BindingEndTime = null;
            component.BindingEndUserId = null;
            component.InspectionStep = Enums.ProductionInspectionType.Binding;
        }
        else if (entity.State == Enums.ProductionInspectionState.Qualified)
        {
            // A qualified result records the end, using the inspection's record time and taking
            // its creator as the user.
            component.IsBindingEnd = true;
            component.BindingEndTime = entity.RecordTime;
            component.BindingEndUserId = entity.CreatorId;
            component.InspectionStep = Enums.ProductionInspectionType.Binding;
        }
        else
        {
            // 不合格时清除绑扎结束状态
            component.IsBinding = false;
            // Unlike deletion, a failed result also resets the binding start, so binding has to
            // begin again.
            component.BindingTime = null;
            component.BindingUserId = null;
            component.IsBindingEnd = false;
            component.BindingEndTime = null;
            component.BindingEndUserId = null;
            component.InspectionStep = Enums.ProductionInspectionType.Binding;
        }
    }
}
