/*
 * Serves read-only queries over rebound records through the framework's get and paged-list
 * operations, both guarded by the policy name below. List queries are first narrowed by optional
 * filters, and the base class then pages and sorts them. Single-entity output is enriched with its
 * component, fetched from the component application service by the record's ComponentId.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Rebounds.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Rebounds
{
    public class ProductionReboundRecordAppService : ReadOnlyAppService<ProductionReboundRecord, ProductionReboundRecordDto,Guid , ProductionReboundRecordGetListInput>, IProductionReboundRecordAppService
    {
        private readonly IProductionReboundRecordRepository _repository;
        private readonly IProductionComponentAppService _componentService;

        protected override string GetPolicyName { get; set; } = "Production.ProductionReboundRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionReboundRecord";

        public ProductionReboundRecordAppService(IProductionReboundRecordRepository repository
            ,IProductionComponentAppService componentService) : base(repository)
        {
            _repository = repository;
            _componentService= componentService;
        }
        protected async override Task<IQueryable<ProductionReboundRecord>> CreateFilteredQueryAsync(ProductionReboundRecordGetListInput input)
        {
            var queryable = await base.CreateFilteredQueryAsync(input);
            // Each WhereIf adds its predicate only when the filter value is supplied, so a null
            // input property leaves that column unfiltered. IsQualified set to false still
            // filters, keeping only unqualified records.
            queryable = queryable.WhereIf(input.DeviceNo != null, x => x.DeviceNo == input.DeviceNo)
                .WhereIf(input.OperatorUserId.HasValue, x => x.OperatorUserId == input.OperatorUserId)
                .WhereIf(input.ComponentId.HasValue, x => x.ComponentId == input.ComponentId)
                .WhereIf(input.IsQualified.HasValue, x => x.IsQualified == input.IsQualified);
            return queryable;
        }
        protected async override Task<ProductionReboundRecordDto> MapToGetOutputDtoAsync(ProductionReboundRecord entity)
        {
            var dto= await base.MapToGetOutputDtoAsync(entity);
            // Each entity mapped here costs one extra call to the component service's GetAsync.
            dto.Component=await _componentService.GetAsync(entity.ComponentId);
            return dto;
        }

    }
}
