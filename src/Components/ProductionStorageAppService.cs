/*
 * Lists the production components currently held in a given storage and turns them into DTOs with
 * display names filled in. A component counts as held when it is in storage, is not marked out of
 * storage, and its in-storage storage id matches. Mapping loads every project, pedestal and
 * storage once per call. It then resolves names by searching those lists in memory, so each lookup
 * costs a scan rather than a query.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AutoMapper;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Volo.Abp.Users;
using Volo.Abp.Identity;
using Zalvotia.Ics.PrefabricationYard.Storages;

namespace Zalvotia.Ics.Production.Components;

public class ProductionStorageAppService : ProductionAppService, IProductionStorageAppService
{
    private readonly IProductionComponentRepository _repository;
    private readonly IProjectInfoRepository _projectInfoRepository;
    private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
    private readonly IIdentityUserRepository _userRepository;
    private readonly IPrefabricationYardProductionTypeRepository _productionTypeRepository;
    private readonly IPrefabricationYardPedestalGroupRepository _pedestalGroupRepository;
    private readonly IPrefabricationYardPedestalAreaRepository _pedestalAreaRepository;
    private readonly IPrefabricationYardStorageRepository _storageRepository;

    public ProductionStorageAppService(
        IProductionComponentRepository repository,
        IProjectInfoRepository projectInfoRepository,
        IPrefabricationYardPedestalRepository pedestalRepository,
        IIdentityUserRepository userRepository,
        IPrefabricationYardProductionTypeRepository productionTypeRepository,
        IPrefabricationYardPedestalGroupRepository pedestalGroupRepository,
        IPrefabricationYardPedestalAreaRepository pedestalAreaRepository,
        IPrefabricationYardStorageRepository storageRepository
        )
    {
        _repository = repository;
        _projectInfoRepository=projectInfoRepository;
        _pedestalRepository=pedestalRepository;
        _userRepository=userRepository;
        _productionTypeRepository=productionTypeRepository;
        _pedestalGroupRepository=pedestalGroupRepository;
        _pedestalAreaRepository=pedestalAreaRepository;
        _storageRepository = storageRepository;
    }
    public virtual async Task<ListResultDto<ProductionComponentDto>> GetStorageComponentListAsync(Guid storageId)
    {
        // The !IsOutStorage test excludes components marked out of storage, whatever IsInStorage
        // says.
        var query = (await _repository.GetQueryableAsync()).Where(_ =>
            _.IsInStorage &&
            !_.IsOutStorage &&
            _.InStorageStorageId== storageId
        );

        var list = await _repository.AsyncExecuter.ToListAsync(query);

        // An empty storage or an unknown id gives an empty list, not an error.
        return new ListResultDto<ProductionComponentDto>(await MapToGetListOutputDtosAsync(list));
    }
    /// <summary>
    /// Names are copied onto the DTOs after ObjectMapper maps the entities. A name whose id is
    /// missing or not found is left as the mapper set it.
    /// </summary>
    protected virtual async Task<List<ProductionComponentDto>> MapToGetListOutputDtosAsync(List<ProductionComponent> entities)
    {
        // Full lists are fetched up front and unfiltered, so these three queries run once no
        // matter how many DTOs follow.
        var projectInfos = await _projectInfoRepository.GetListAsync();
        var pedestals = await _pedestalRepository.GetListAsync();
        var storages = await _storageRepository.GetListAsync();
        var dtos= ObjectMapper.Map<List<ProductionComponent>, List<ProductionComponentDto>>(entities);
        foreach (var dto in dtos)
        {
            // FirstOrDefault takes the first match; a ProjectId with no matching project leaves
            // ProjectName unchanged.
            var project = projectInfos.FirstOrDefault(x => x.Id == dto.ProjectId);
            if (project != null)
            {
                dto.ProjectName = project.Name;
            }
            // Planned, in-storage and current pedestal ids are resolved independently against the
            // same pedestal list, so one pedestal can supply more than one name.
            if(dto.PlanPedestalId.HasValue)
            {
                // Comparing a Guid with the nullable id uses lifted equality, which is false when
                // the id is null; the HasValue check skips the scan in that case.
                var pedestal= pedestals.FirstOrDefault(x => x.Id == dto.PlanPedestalId);
                if (pedestal != null)
                {
                    dto.PlanPedestalName = pedestal.Name;
                }
            }
            if(dto.InStoragePedestalId.HasValue)
            {
                var pedestal = pedestals.FirstOrDefault(x => x.Id == dto.InStoragePedestalId);
                if (pedestal != null)
                {
                    dto.InStoragePedestalName = pedestal.Name;
                }
            }
            if(dto.InStorageStorageId.HasValue)
            {
                // The storage name comes from InStorageStorageId, which for components from
                // GetStorageComponentListAsync equals the requested storageId.
                var storage=storages.FirstOrDefault(x=>x.Id==dto.InStorageStorageId.Value);
                if (storage != null)
                {
                    dto.InStorageStorageName = storage.Name;
                }
            }
            if (dto.PedestalId.HasValue)
            {
                var pedestal = pedestals.FirstOrDefault(x => x.Id == dto.PedestalId);
                if (pedestal != null)
                {
                    dto.PedestalName = pedestal.Name;
                }
            }
        }
        return dtos;
    }
}
