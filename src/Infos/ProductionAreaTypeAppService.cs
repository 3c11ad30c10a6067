/*
 * Serves create, read, update, delete and listing of production area types through the framework's
 * CRUD base service, guarded by a permission name per operation. Paged list requests pass through
 * an overridden query filter built from the list input, while a separate method returns every
 * record unpaged and unfiltered, still behind the list permission. Both listing paths map entities
 * to the same output DTO through the base service.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.Production.Infos.Dtos;
using Volo.Abp; 
using System.Linq.Expressions;
namespace Zalvotia.Ics.Production.Infos
{
    /// <summary>
    /// 生产区域类型
    /// </summary>
    public class ProductionAreaTypeAppService : CrudAppService<
                ProductionAreaType
            , ProductionAreaTypeDto
            , Guid
            , ProductionAreaTypeGetListInput
            , CreateUpdateProductionAreaTypeDto
            , CreateUpdateProductionAreaTypeDto >
        , IProductionAreaTypeAppService
    {
        private readonly IProductionAreaTypeRepository _repository;       
        /// <summary>
        /// Single reads and paged lists share one permission, while create, update and delete each
        /// require their own child permission.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionAreaType";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionAreaType";
        protected override string CreatePolicyName { get; set; } = "Production.ProductionAreaType.Create";
        protected override string UpdatePolicyName { get; set; } = "Production.ProductionAreaType.Update";
        protected override string DeletePolicyName { get; set; } = "Production.ProductionAreaType.Delete";
        public ProductionAreaTypeAppService(IProductionAreaTypeRepository repository)
            : base(repository)
        {
            _repository = repository;
        }
        /// <summary>
        /// Adds optional filters on top of the base query, which handles paging and sorting after
        /// this returns.
        /// </summary>
        protected override async Task<IQueryable<ProductionAreaType>> CreateFilteredQueryAsync(ProductionAreaTypeGetListInput input)
        {

            // Name and Code use partial matching and are skipped when null, empty or whitespace.
            // Color, ImgUrl and Remark use exact equality whenever they are not null, so Remark ""
            // matches only rows whose Remark is exactly "", while Name "  " adds no filter.
            return (await base.CreateFilteredQueryAsync(input))
                 .WhereIf(!string.IsNullOrWhiteSpace(input.Name), x => x.Name.Contains(input.Name))
                                   .WhereIf(!string.IsNullOrWhiteSpace(input.Code), x => x.Code.Contains(input.Code))
                                      .WhereIf(input.Color != null, x => x.Color == input.Color)
                                      .WhereIf(input.ImgUrl != null, x => x.ImgUrl == input.ImgUrl)
                                      .WhereIf(input.Remark != null, x => x.Remark == input.Remark)
                                                          ;
        }
        /// <summary>
        /// Loads every record without paging or filters after the same permission check as the
        /// paged list, so the result grows with the whole table.
        /// </summary>
        public virtual async Task<ListResultDto<ProductionAreaTypeDto>> GetAllListAsync()
        {
            await CheckGetListPolicyAsync();
            var list = await Repository.GetListAsync();
            return new ListResultDto<ProductionAreaTypeDto>(
                await MapToGetListOutputDtosAsync(list)
            );
        }
    }
}
