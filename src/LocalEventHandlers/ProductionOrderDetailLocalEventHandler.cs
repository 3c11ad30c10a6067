/*
 * Keeps the production components for a component type in step with the order detail lines that
 * reference it. A change to an order detail loads every component of its type, including
 * soft-deleted ones, and marks them all deleted. It then works out the required quantity by
 * summing this line's count with the counts of other lines that share the beam order under the
 * same part project. Components numbered "BeamOrder#1" up to that total are revived and refreshed
 * from the type info, or created if missing. Anything numbered above the total stays deleted.
 * Creation events are accepted but cause no changes.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Orders;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.ObjectMapping;

namespace Zalvotia.Ics.Production.LocalEventHandlers;

public class ProductionOrderDetailLocalEventHandler :
    ILocalEventHandler<EntityCreatedEventData<ProductionOrderDetail>>,
    ILocalEventHandler<EntityChangedEventData<ProductionOrderDetail>>,
    ITransientDependency
{
    /// <summary>
    /// Static flag shared by all instances; false turns both handlers into no-ops.
    /// </summary>
    public static bool IsEnable = true;
    private readonly ILogger<ProductionOrderDetailLocalEventHandler> Logger;

    private readonly Volo.Abp.Data.IDataFilter DataFilter;

    private readonly IObjectMapper ObjectMapper;

    private readonly IProductionComponentRepository _repository;
    private readonly IProductionComponentAppService _service;
    private readonly IProductionOrderRepository _orderRepository;
    private readonly IProductionOrderDetailRepository _orderDetailRepository;
    private readonly IProductionComponentTypeInfoRepository _typeInfoRepository;

    public ProductionOrderDetailLocalEventHandler(
        ILogger<ProductionOrderDetailLocalEventHandler> logger, Volo.Abp.Data.IDataFilter dataFilter,
        IObjectMapper objectMapper, IProductionComponentRepository repository, IProductionComponentAppService service,
        IProductionOrderRepository orderRepository, IProductionOrderDetailRepository orderDetailRepository,
        IProductionComponentTypeInfoRepository typeInfoRepository)
    {
        Logger = logger;
        DataFilter = dataFilter;

        ObjectMapper = objectMapper;
        _repository = repository;
        _service = service;
        _orderRepository = orderRepository;
        _orderDetailRepository = orderDetailRepository;
        _typeInfoRepository = typeInfoRepository;
    }

    /// <summary>
    /// Only checks the switch; creation is covered by the changed event.
    /// </summary>
    public virtual async Task HandleEventAsync(EntityCreatedEventData<ProductionOrderDetail> eventData)
    {
        if (!IsEnable) return;
    }

    public virtual async Task HandleEventAsync(EntityChangedEventData<ProductionOrderDetail> eventData)
    {
        if (!IsEnable) return;

        var orderDetail = eventData.Entity;
        if (orderDetail == null)
            return;

        // Every component of the type starts as deleted; only the numbers reproduced by the loop
        // below are revived, so surplus ones drop out.
        var components = await GetComponentsAsync(orderDetail.TypeInfoId);
        foreach (var component in components)
        {
            component.IsDeleted = true;
        }

        // With no type info, the loop is skipped and every component of the type stays marked
        // deleted.
        var typeInfo = await _typeInfoRepository.FirstOrDefaultAsync(_ => _.Id == orderDetail.TypeInfoId);
        if (typeInfo != null)
        {
            var counts = await GetCountAsync(typeInfo.PartProjectId, orderDetail);

            // Example: beam order "B3", two other matching lines with counts 2 and 1, this line
            // count 3, gives 6, so B3#1 to B3#6 are kept and an existing B3#7 stays deleted.
            for (int i = 1; i <= counts; i++)
            {
                var no = orderDetail.BeamOrder + "#" + i;
                // Matches on No among all loaded components, including soft-deleted ones, so a
                // previously removed number is reused rather than duplicated.
                var component = components.FirstOrDefault(c => c.No == no);
                if (component is null)
                {
                    // The number comes from the order detail's BeamOrder, while the BeamOrder
                    // field is copied from the type info.
                    component = ObjectMapper.Map<CreateProductionComponentDto, ProductionComponent>(new CreateProductionComponentDto
                    {
                        ProjectId = typeInfo.ProjectId,
                        UnitProjectId = typeInfo.UnitProjectId,
                        PartProjectId = typeInfo.PartProjectId,
                        Type = "",
                        No = no,
                        IsXinBang = false,
                        OrderDetailId = orderDetail.Id,

                        BeamOrder = typeInfo.BeamOrder ?? "",
                        StraddleType = typeInfo.StraddleType ?? "",
                        Remark = typeInfo.Remark ?? "",
                        ExtraProperties = typeInfo.ExtraProperties ?? new ExtraPropertyDictionary(),
                        TypeInfoId = typeInfo.Id,
                    });
                    component = await _repository.InsertAsync(component);
                    // Added to the working list; each number occurs once, so later lookups cannot
                    // match it again.
                    components.Add(component);
                }
                else
                {
                    component.IsDeleted = false;

                    component.BeamOrder = typeInfo.BeamOrder ?? "";
                    component.StraddleType = typeInfo.StraddleType ?? "";
                    component.Remark = typeInfo.Remark ?? "";
                    // Type info values overwrite keys with the same name, and keys that exist only
                    // on the component are kept.
                    component.ExtraProperties ??= new ExtraPropertyDictionary();
                    if (typeInfo.ExtraProperties != null)
                    {
                        foreach (var item in typeInfo.ExtraProperties)
                        {
                            component.SetProperty(item.Key, item.Value);
                        }
                    }
                }
            }
        }
    }

    private async Task<List<ProductionComponent>> GetComponentsAsync(Guid typeInfoId)
    {
        // The soft-delete filter is off only inside this scope, and the list is fully loaded
        // before the scope ends.
        using (DataFilter.Disable<Volo.Abp.ISoftDelete>())
        {
            return await _repository.GetListAsync(_ => _.TypeInfoId == typeInfoId);
        }
    }

    /// <summary>
    /// Returns the total required quantity for one beam order across all order lines of the given
    /// part project.
    /// </summary>
    private async Task<int> GetCountAsync(Guid partProjectId, ProductionOrderDetail detail)
    {
        // Joins detail lines to their orders to filter by the order's part project, leaves out
        // this line by Id, and selects each remaining line's Count.
        var countQuery = (await _orderDetailRepository.GetQueryableAsync())
            .Join(await _orderRepository.GetQueryableAsync(), OD => OD.OrderId, O => O.Id, (OD, O) => new { OD, O })
            .Where(_ => _.OD.Id != detail.Id && _.OD.BeamOrder == detail.BeamOrder && _.O.PartProjectId == partProjectId)
            .Select(_ => _.OD.Count);

        // With no other matching lines the sum is zero, so the total is just this line's Count; a
        // deleted line adds nothing.
        return await _orderDetailRepository.AsyncExecuter.SumAsync(countQuery) + (detail.IsDeleted ? 0 : detail.Count);
    }

    /// <summary>
    /// Reads an order even when it is soft-deleted; GetAsync throws when no order has that id.
    /// </summary>
    private async Task<ProductionOrder?> GetOrderAsync(Guid orderId)
    {
        using (DataFilter.Disable<Volo.Abp.ISoftDelete>())
        {
            return await _orderRepository.GetAsync(orderId);
        }
    }
}
