/*
 * Declares standard create, read, update, delete and paged listing for order lines; updates take
 * UpdateProductionOrderDetailDto.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Orders.Dtos;

namespace Zalvotia.Ics.Production.Orders;

public interface IProductionOrderDetailAppService :
    ICrudAppService<ProductionOrderDetailDto, Guid, ProductionOrderDetailGetListInput, CreateProductionOrderDetailDto, UpdateProductionOrderDetailDto>
{
}
