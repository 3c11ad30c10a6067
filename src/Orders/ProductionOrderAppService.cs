/*
 * Runs create, read, update, delete and list operations for production orders through the ABP CRUD
 * base class, with each operation guarded by the permission name set in its policy property.
 * Listing narrows the base query with optional filters for project, unit project, part project,
 * code and state. Before returning, both list and single reads copy the project, part project and
 * unit project names onto the output DTOs, looked up by the IDs that the order carries.
 */
using AutoMapper.Internal.Mappers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Production.Orders.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using System.Collections.Generic;

namespace Zalvotia.Ics.Production.Orders;
public class ProductionOrderAppService(IProductionOrderRepository repository,IProjectInfoRepository projectRepository, IPartProjectRepository partProjectRepository, IUnitProjectRepository unitProjectRepository)
 : CrudAppService<ProductionOrder,ProductionOrderDto, Guid, ProductionOrderGetListInput,
 CreateProductionOrderDto, UpdateProductionOrderDto>(repository)
 , IProductionOrderAppService
{
   private readonly IProductionOrderRepository _repository = repository;
    /// <summary>
    /// This repository and the two below are read only to fill display names on output DTOs, since
    /// an order stores project IDs and not names.
    /// </summary>
    private readonly IProjectInfoRepository _projectRepository = projectRepository;
    private readonly IPartProjectRepository _partProjectRepository = partProjectRepository;
    private readonly IUnitProjectRepository _unitProjectRepository = unitProjectRepository;
    protected override string GetPolicyName { get; set; } = "Production.ProductionOrder";
    /// <summary>
    /// Reading one order and listing orders need the same permission, while create, update and
    /// delete each need their own.
    /// </summary>
    protected override string GetListPolicyName { get; set; } = "Production.ProductionOrder";
    protected override string CreatePolicyName { get; set; } = "Production.ProductionOrder.Create";
    protected override string UpdatePolicyName { get; set; } = "Production.ProductionOrder.Update";
    protected override string DeletePolicyName { get; set; } = "Production.ProductionOrder.Delete";


     protected override async Task<IQueryable<ProductionOrder>> CreateFilteredQueryAsync(
        ProductionOrderGetListInput input)
    {
        var queryable = await base.CreateFilteredQueryAsync(input);
        // Each WhereIf adds its condition only when that filter is set, so an input with no
        // filters returns the whole base query, and set filters combine with AND. Code matches as
        // a substring, so "12" matches "A-120".
        return queryable.WhereIf(input.ProjectId.HasValue,x=>x.ProjectId== input.ProjectId)
            .WhereIf(input.UnitProjectId.HasValue, x => x.UnitProjectId == input.UnitProjectId)
            .WhereIf(input.PartProjectId.HasValue, x => x.PartProjectId == input.PartProjectId)
            .WhereIf(!string.IsNullOrWhiteSpace(input.Code), x => x.Code.Contains(input.Code))
            .WhereIf(input.State.HasValue, x => x.State == input.State)
            ;
    }
    protected override async Task<List<ProductionOrderDto>> MapToGetListOutputDtosAsync(List<ProductionOrder> entities)
    {
        var dtos = ObjectMapper.Map<List<ProductionOrder>,List<ProductionOrderDto>>(entities);

        // Each list page costs three full-table loads, whatever its size, and the names are then
        // matched in memory; a DTO whose ID finds no match keeps its name unset.
        var projects=await _projectRepository.GetListAsync();
        var partProjects=await _partProjectRepository.GetListAsync();
        var unitProjects= await _unitProjectRepository.GetListAsync();
        foreach (var dto in dtos)
        {
            var project = projects.FirstOrDefault(c => c.Id == dto.ProjectId);
            if (project != null)
                dto.ProjectName = project.Name;
            var partProject = partProjects.FirstOrDefault(c => c.Id == dto.PartProjectId);
            if (partProject != null)
                dto.PartProjectName = partProject.Name;
            var unitProject = unitProjects.FirstOrDefault(c => c.Id == dto.UnitProjectId);
            if (unitProject != null)
                dto.UnitProjectName = unitProject.Name;
        }
        return dtos;
    }
    protected override async Task<ProductionOrderDto> MapToGetOutputDtoAsync(ProductionOrder entity)
    {
        var dto = ObjectMapper.Map<ProductionOrder, ProductionOrderDto>(entity);

        // For a single order, the three names come from three lookups by ID, run one after
        // another, rather than from loading whole tables.
        var project = await _projectRepository.GetAsync(entity.ProjectId);
        if (project != null)
            dto.ProjectName = project.Name;
        var partProject = await _partProjectRepository.GetAsync(entity.PartProjectId);
        if (partProject != null)
            dto.PartProjectName = partProject.Name;
        var unitProject =await _unitProjectRepository.GetAsync(entity.UnitProjectId);
        if (unitProject != null)
            dto.UnitProjectName = unitProject.Name;
        return dto;
    }
}
