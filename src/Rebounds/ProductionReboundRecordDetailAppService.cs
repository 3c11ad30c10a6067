/*
 * Serves read-only queries over rebound record details, checked against the same policy name the
 * record service uses. The paged list can be narrowed to one parent record by RecordId.
 * GetAllListAsync returns every detail of a given record in a single unpaged list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Rebounds.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Rebounds
{
    public class ProductionReboundRecordDetailAppService : ReadOnlyAppService<ProductionReboundRecordDetail, ProductionReboundRecordDetailDto, Guid, ProductionReboundRecordDetailGetListInput>, IProductionReboundRecordDetailAppService
    {
        private readonly IProductionReboundRecordDetailRepository _repository;

        protected override string GetPolicyName { get; set; } = "Production.ProductionReboundRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionReboundRecord";

        public ProductionReboundRecordDetailAppService(IProductionReboundRecordDetailRepository repository) : base(repository)
        {
            _repository = repository;
        }
        protected async override Task<IQueryable<ProductionReboundRecordDetail>> CreateFilteredQueryAsync(ProductionReboundRecordDetailGetListInput input)
        {
            // When RecordId is null, the query is left unfiltered, so the paged list then spans
            // the details of all records.
            var queryable = await base.CreateFilteredQueryAsync(input);
            return queryable
                .WhereIf(input.RecordId.HasValue, x => x.RecordId == input.RecordId);
        }
        public virtual async Task<ListResultDto<ProductionReboundRecordDetailDto>> GetAllListAsync(Guid recordId)
        {
            // This method does not go through the base GetListAsync, so it repeats that method's
            // list-policy check itself. A record with no details yields an empty list.
            await CheckGetListPolicyAsync();
            var list=await _repository.GetListAsync(_=> _.RecordId == recordId);
            return new ListResultDto<ProductionReboundRecordDetailDto>(await MapToGetListOutputDtosAsync(list));
        }
    }
}
