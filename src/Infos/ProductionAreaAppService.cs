/*
 * Exposes create, read, update, delete and list operations for production areas on top of ABP's
 * CrudAppService, with a permission policy for each operation. Paged list queries can be narrowed
 * by a name substring. Every list result passes through one mapping step that loads all area types
 * and copies the matching type's name, code, image URL and color onto each area DTO.
 * GetAllListAsync returns every area unpaged through the same mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Infos.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Infos;

/// <summary>
/// 区域信息应用服务
/// </summary>
public class ProductionAreaAppService : CrudAppService<ProductionArea, ProductionAreaDto, Guid, ProductionAreaGetListInput, CreateUpdateProductionAreaDto, CreateUpdateProductionAreaDto>, IProductionAreaAppService
{
	private readonly IProductionAreaRepository _repository;
	/// <summary>
	/// Used only to fill area type details into list DTOs.
	/// </summary>
	private readonly IProductionAreaTypeRepository _typeRepository;

	/// <summary>
	/// 创建应用服务
	/// </summary>
	/// <param name="repository"></param>
	/// <param name="typeRepository"></param>
	public ProductionAreaAppService(
		IProductionAreaRepository repository,
		IProductionAreaTypeRepository typeRepository)
		: base(repository)
	{
		_repository = repository;
		_typeRepository = typeRepository;
	}

	/// <summary>
	/// 设置权限
	/// </summary>
	protected override string GetPolicyName { get; set; } = "Production.ProductionArea";

	/// <summary>
	/// 设置权限
	/// </summary>
	protected override string GetListPolicyName { get; set; } = "Production.ProductionArea";

	/// <summary>
	/// 设置权限
	/// </summary>
	protected override string CreatePolicyName { get; set; } = "Production.ProductionArea.Create";

	/// <summary>
	/// 设置权限
	/// </summary>
	protected override string UpdatePolicyName { get; set; } = "Production.ProductionArea.Update";

	/// <summary>
	/// 设置权限
	/// </summary>
	protected override string DeletePolicyName { get; set; } = "Production.ProductionArea.Delete";

	/// <summary>
	/// 创建过滤查询
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	protected override async Task<IQueryable<ProductionArea>> CreateFilteredQueryAsync(ProductionAreaGetListInput input)
	{
		// WhereIf adds the Contains filter only when Name is not blank; otherwise the base query
		// is returned unchanged.
		return (await base.CreateFilteredQueryAsync(input))
			.WhereIf(!input.Name.IsNullOrWhiteSpace(), x => x.Name.Contains(input.Name));
	}

	/// <summary>
	/// 带类型的数据加载
	/// </summary>
	/// <returns></returns>
	public virtual async Task<ListResultDto<ProductionAreaDto>> GetAllListAsync()
	{
		// This method is outside the base CRUD pipeline, so it checks the list policy itself.
		await CheckGetListPolicyAsync();
		// Loads every area with no filter or paging.
		var list = await _repository.GetListAsync(includeDetails: false);

		return new ListResultDto<ProductionAreaDto>(await MapToGetListOutputDtosAsync(list));
	}

	/// <summary>
	/// 映射
	/// </summary>
	/// <param name="entities"></param>
	/// <returns></returns>
	protected override async Task<List<ProductionAreaDto>> MapToGetListOutputDtosAsync(List<ProductionArea> entities)
	{
		var dtos = ObjectMapper.Map<List<ProductionArea>, List<ProductionAreaDto>>(entities);

		// All area types are fetched once per call and shared by every DTO below.
		var areaTypes = await _typeRepository.GetListAsync(includeDetails: false);

		foreach (var dto in dtos)
		{
			// This is a linear search for each DTO; 50 areas and 10 types take up to 500
			// comparisons.
			var areaType = areaTypes.FirstOrDefault(c => c.Id == dto.AreaTypeId);
			// A DTO whose AreaTypeId matches no type keeps its type fields as the mapper left
			// them.
			if (areaType != null)
			{
				dto.AreaTypeName = areaType.Name;
				dto.AreaTypeCode = areaType.Code;
				dto.ImgUrl = areaType.ImgUrl;
				dto.Color = areaType.Color;
			}
		}

		return dtos;
	}
}
