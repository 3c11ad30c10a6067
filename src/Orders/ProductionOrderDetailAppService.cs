/*
 * Runs CRUD operations for production order detail rows through the ABP base class, with each one
 * guarded by the permission named in its policy property. Listing starts from the repository's
 * queryable with related details included, then narrows it by order, beam order and straddle type
 * when those are given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Production.Orders.Dtos;

namespace Zalvotia.Ics.Production.Orders;
public class ProductionOrderDetailAppService(IProductionOrderDetailRepository repository)
 : CrudAppService<ProductionOrderDetail,ProductionOrderDetailDto, Guid, ProductionOrderDetailGetListInput,
 CreateProductionOrderDetailDto, UpdateProductionOrderDetailDto>(repository)
 , IProductionOrderDetailAppService
{
   private readonly IProductionOrderDetailRepository _repository = repository;
    protected override string GetPolicyName { get; set; } = "Production.ProductionOrderDetail";
    protected override string GetListPolicyName { get; set; } = "Production.ProductionOrderDetail";
    protected override string CreatePolicyName { get; set; } = "Production.ProductionOrderDetail.Create";
    protected override string UpdatePolicyName { get; set; } = "Production.ProductionOrderDetail.Update";
    protected override string DeletePolicyName { get; set; } = "Production.ProductionOrderDetail.Delete";


     protected override async Task<IQueryable<ProductionOrderDetail>> CreateFilteredQueryAsync(
        ProductionOrderDetailGetListInput input)
    {
        // This starts from WithDetailsAsync instead of the base filtered query, so listed rows
        // carry the repository's default related data.
        var queryable = await _repository.WithDetailsAsync();
        // OrderId filters only when it has a value, while BeamOrder and StraddleType filter
        // whenever they are not null; every set filter must match exactly.
        return queryable.WhereIf(input.OrderId.HasValue,x=>x.OrderId== input.OrderId)
            .WhereIf(input.BeamOrder != null, x => x.BeamOrder == input.BeamOrder)
            .WhereIf(input.StraddleType != null, x => x.StraddleType == input.StraddleType)
            ;
    }
}
