/*
 * Serves read-only queries for rebound record images, adding an optional filter by record id to
 * the base list query. The base read-only service handles get and get-list, calling
 * CreateFilteredQueryAsync to build the query before it sorts and pages the results.
 */
using Zalvotia.Ics.Production.Rebounds;
using Zalvotia.Ics.Production.Rebounds.Dtos;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Volo.Abp.Caching;
using Volo.Abp.Threading;
using Volo.Abp.Uow;

namespace Zalvotia.Ics.Production.Rebounds
{
    /// <summary>
    /// Offers only reads; images are keyed by Guid.
    /// </summary>
    public class ProductionReboundRecordImageAppService :
        ReadOnlyAppService<ProductionReboundRecordImage, ProductionReboundRecordImageDto, Guid, ProductionReboundRecordImageGetListInput>,
        IProductionReboundRecordImageAppService
    {
        /// <summary>
        /// Both reads are gated by the rebound record permission, as the record and its details are.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionReboundRecord";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionReboundRecord";

        private readonly IProductionReboundRecordImageRepository _repository;

        public ProductionReboundRecordImageAppService(IProductionReboundRecordImageRepository repository)
            : base(repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// WhereIf adds the condition only when RecordId has a value, so a null RecordId lists
        /// images of every record, while a set one keeps only that record's images.
        /// </summary>
        protected override async Task<IQueryable<ProductionReboundRecordImage>> CreateFilteredQueryAsync(ProductionReboundRecordImageGetListInput input)
        {
            var query = (await base.CreateFilteredQueryAsync(input))
                .WhereIf(input.RecordId.HasValue, x => x.RecordId == input.RecordId);

            return query;
        }
    }
}
