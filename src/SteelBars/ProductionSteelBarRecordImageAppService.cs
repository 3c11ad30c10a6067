/*
 * Serves read-only lookups of steel bar record images through the ABP read-only service, which
 * provides get-by-id and paged listing. Both reads check one permission policy. The list query is
 * narrowed by optional input filters before the base class counts, sorts and pages it.
 */
using Volo.Abp.Application.Services;
using Volo.Abp;
using Microsoft.Extensions.Localization;
using Zalvotia.Ics.Production.Localization;
using System.Linq;
using Zalvotia.Ics.Production.SteelBars.Dtos;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System;


namespace Zalvotia.Ics.Production.SteelBars
{
    public class ProductionSteelBarRecordImageAppService : ReadOnlyAppService<ProductionSteelBarRecordImage, ProductionSteelBarRecordImageDto, Guid, ProductionSteelBarRecordImageGetListInput>,
        IProductionSteelBarRecordImageAppService
    {
        private readonly IProductionSteelBarRecordImageRepository _repository;

        /// <summary>
        /// Get-by-id and list reads require the same record-level policy name.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionSteelBarRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionSteelBarRecord";

        public ProductionSteelBarRecordImageAppService(IProductionSteelBarRecordImageRepository repository) : base(repository)
        {
            _repository = repository;
        }

        protected async override Task<IQueryable<ProductionSteelBarRecordImage>> CreateFilteredQueryAsync(ProductionSteelBarRecordImageGetListInput input)
        {
            // Building on the base query keeps whatever it already applies before these conditions
            // are added.
            var query = await base.CreateFilteredQueryAsync(input);

            // Each WhereIf adds its condition only when that input is set, so unset inputs widen
            // the result; for example, a RecordId with a blank Url returns every image of that
            // record. Url matches by substring, the others by equality.
            query = query
                .WhereIf(input.RecordId != null, x => x.RecordId == input.RecordId)
                .WhereIf(input.ServerTime != null, x => x.ServerTime == input.ServerTime)
                .WhereIf(input.Index != null, x => x.Index == input.Index)
                .WhereIf(!input.Url.IsNullOrWhiteSpace(), x => x.Url.Contains(input.Url));
            return query;
        }
    }
}
