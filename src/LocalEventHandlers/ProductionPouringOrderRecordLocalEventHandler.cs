/*
 * Keeps a production component in step with its pouring order record. On every change event for a
 * record, deletion is first rejected with a localized error unless the record is still at the
 * TaskOrder or NotBinded step. The record's component is then loaded, and its pouring flag, time
 * and step are copied from the record or cleared when the record is deleted.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.PouringOrders;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.Localization;

namespace Zalvotia.Ics.Production.LocalEventHandlers
{
    public class ProductionPouringOrderRecordLocalEventHandler : ILocalEventHandler<EntityChangedEventData<ProductionPouringOrderRecord>>, ITransientDependency
    {
        private readonly IProductionComponentRepository _componentRepository;
        private readonly IStringLocalizerFactory StringLocalizerFactory;
        private IStringLocalizer _localizer;
        /// <summary>
        /// Created lazily on first use from the ProductionResource localization resource, then
        /// reused for this instance.
        /// </summary>
        protected IStringLocalizer L => _localizer ??= CreateLocalizer();

        public ProductionPouringOrderRecordLocalEventHandler(IProductionComponentRepository componentRepository, IStringLocalizerFactory stringLocalizerFactory)
        {
            _componentRepository = componentRepository;
            StringLocalizerFactory = stringLocalizerFactory;
        }

        public async Task HandleEventAsync(EntityChangedEventData<ProductionPouringOrderRecord> eventData)
        {
            ProductionPouringOrderRecord entity = eventData.Entity;

            // Throwing here stops the change from going through, so records past TaskOrder or
            // NotBinded cannot be deleted.
            if (entity.IsDeleted && entity.CurrentStep != ProductionPouringOrderStep.TaskOrder && entity.CurrentStep != ProductionPouringOrderStep.NotBinded) throw new UserFriendlyException(L["CanNotDeletedStateIsChecked"]);


            var component = await _componentRepository.FirstOrDefaultAsync(_ => _.Id == entity.ComponentId);
            // A record whose component id matches nothing is ignored without error.
            if (component == null) return;

            // Example: a deleted record gives IsPouringOrder false, a null PouringOrderTime and
            // the default step. A live record copies its PouringTime and CurrentStep. Changes are
            // made only to the loaded entity, and no repository update call follows.
            component.IsPouringOrder = !entity.IsDeleted;
            component.PouringOrderTime = component.IsPouringOrder ? entity.PouringTime : null;
            component.PouringOrderStep = component.IsPouringOrder ? entity.CurrentStep : default;
        }
        protected virtual IStringLocalizer CreateLocalizer()
        {
            return StringLocalizerFactory.Create(typeof(ProductionResource));
        }
    }
}
