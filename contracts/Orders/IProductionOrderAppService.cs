/*
 * Declares the standard create, read, update, delete and paged list operations for production
 * orders, with no extra members.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Orders.Dtos;

namespace Zalvotia.Ics.Production.Orders;

public interface IProductionOrderAppService :
    ICrudAppService<ProductionOrderDto, Guid, ProductionOrderGetListInput, CreateProductionOrderDto, UpdateProductionOrderDto>
{
}
