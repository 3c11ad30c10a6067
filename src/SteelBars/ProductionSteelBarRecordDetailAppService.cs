/*
 * Read-only query service for the detail rows of steel bar records. Paged lists can be filtered by
 * parent record and by direction. GetAllListAsync returns every detail of one record without
 * paging. It uses the record policy name, so a caller allowed to read records can also read their
 * details.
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
    public class ProductionSteelBarRecordDetailAppService(IProductionSteelBarRecordDetailRepository repository) :
        ReadOnlyAppService<ProductionSteelBarRecordDetail, ProductionSteelBarRecordDetailDto, Guid, ProductionSteelBarRecordDetailGetListInput>(repository),
        IProductionSteelBarRecordDetailAppService
    {
        private readonly IProductionSteelBarRecordDetailRepository _repository = repository;

        protected override string GetPolicyName { get; set; } = "Production.ProductionSteelBarRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionSteelBarRecord";

        protected override async Task<IQueryable<ProductionSteelBarRecordDetail>> CreateFilteredQueryAsync(ProductionSteelBarRecordDetailGetListInput input)
        {
            var query = await base.CreateFilteredQueryAsync(input);
            return query
                .WhereIf(
                    input.RecordId != null,
                    x=>x.RecordId == input.RecordId
                )
                .WhereIf(
                    input.Direction != null,
                    x => x.Direction == input.Direction
                )
                ;
        }

        /// <summary>
        /// Skips the paged, filtered list path and calls the list policy check itself. It then
        /// loads all details whose RecordId equals the given id, so an unknown id gives an empty
        /// list rather than an error.
        /// </summary>
        public virtual async Task<ListResultDto<ProductionSteelBarRecordDetailDto>> GetAllListAsync(Guid recordId)
        {
            await CheckGetListPolicyAsync();
            var entities = await _repository.GetListAsync(_ => _.RecordId == recordId);
            return new ListResultDto<ProductionSteelBarRecordDetailDto>(
                await MapToGetListOutputDtosAsync(entities)
            );
        }
    }
}
