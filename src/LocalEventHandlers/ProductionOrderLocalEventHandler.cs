/*
 * Cascades a production order's deletion to its detail rows: when the local event bus reports a
 * deleted order, the handler loads every detail with that order's id and deletes them, unless the
 * static switch is turned off.
 */
using Zalvotia.Ics.Production.Orders;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

public class ProductionOrderLocalEventHandler : ILocalEventHandler<EntityDeletedEventData<ProductionOrder>>, ITransientDependency
{
    /// <summary>
    /// Static, so one value is shared by every handler instance in the process; setting it false
    /// makes every deletion event return without touching details.
    /// </summary>
    public static bool IsEnable = true;


    private readonly ILogger<ProductionOrderLocalEventHandler> Logger;
    private readonly IProductionOrderDetailRepository _orderDetailRepository;

    public ProductionOrderLocalEventHandler(ILogger<ProductionOrderLocalEventHandler> logger, IProductionOrderDetailRepository orderDetailRepository)
    {
        Logger = logger;
        _orderDetailRepository = orderDetailRepository;
    }
    public async Task HandleEventAsync(EntityDeletedEventData<ProductionOrder> eventData)
    {
        if (!IsEnable) return;

        ProductionOrder order = eventData.Entity;
        // Details are removed only when the deleted entity carries IsDeleted set; otherwise they
        // are left in place.
        if (order.IsDeleted)
        {
            // The false arguments load details without navigation data and delete them without an
            // immediate save.
            var details = await _orderDetailRepository.GetListAsync(_ => _.OrderId == order.Id, false);
            await _orderDetailRepository.DeleteManyAsync(details, false);
        }
    }

}
