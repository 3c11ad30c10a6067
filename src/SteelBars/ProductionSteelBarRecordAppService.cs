/*
 * Read-only query service for steel bar records, built on ReadOnlyAppService, which supplies the
 * get-by-id and paged list operations. The list query is narrowed by optional filters taken from
 * the list input. A single-record result also gets its related component, fetched through the
 * component application service.
 */
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.SteelBars.Dtos;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Threading;

namespace Zalvotia.Ics.Production.SteelBars
{
    public class ProductionSteelBarRecordAppService(IProductionSteelBarRecordRepository repository, Production.Components.IProductionComponentAppService componentService) :
        ReadOnlyAppService<ProductionSteelBarRecord, ProductionSteelBarRecordDto, Guid, ProductionSteelBarRecordGetListInput>(repository),
        IProductionSteelBarRecordAppService
    {
        private readonly IProductionSteelBarRecordRepository _repository = repository;
        private readonly Production.Components.IProductionComponentAppService _componentService = componentService;

        /// <summary>
        /// Single and list reads use one policy name, and ReadOnlyAppService checks it before each
        /// of these operations.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionSteelBarRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionSteelBarRecord";
        
        /// <summary>
        /// A filter applies only when its input value is set, so with all three unset the base
        /// query is returned unchanged. DeviceNo uses a substring match, so "A1" matches "XA12",
        /// while RecordTime and RecordType must match exactly.
        /// </summary>
        protected override async Task<IQueryable<ProductionSteelBarRecord>> CreateFilteredQueryAsync(ProductionSteelBarRecordGetListInput input)
        {
            var query = await base.CreateFilteredQueryAsync(input);
            return query
                .WhereIf(
                    input.RecordTime != null,
                    x => x.RecordTime == input.RecordTime
                )
                .WhereIf(
                    !input.DeviceNo.IsNullOrWhiteSpace(),
                    x => x.DeviceNo.Contains(input.DeviceNo)
                )
                .WhereIf(
                    input.RecordType != null,
                    x => x.RecordType == input.RecordType
                )
                ;
        }

        /// <summary>
        /// Only the get-by-id path fills Component, because list items go through the separate list
        /// mapping. Each call makes one extra component lookup, and any exception from that lookup
        /// reaches the caller.
        /// </summary>
        protected override async Task<ProductionSteelBarRecordDto> MapToGetOutputDtoAsync(ProductionSteelBarRecord entity)
        {
            var dto = await base.MapToGetOutputDtoAsync(entity);
            dto.Component = await _componentService.GetAsync(entity.ComponentId);
            return dto;
        }
    }
}
