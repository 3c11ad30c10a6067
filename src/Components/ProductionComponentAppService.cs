/*
 * Serves production components of a prefabrication yard through ABP's CRUD service and adds the
 * stage moves and reports around them. Writes are upserts keyed on project, unit project, part
 * project and No. Paired submit and undo methods then set or clear stage flags and stamp times,
 * remarks and users. For storage moves they keep the pedestal slot fields in step with the
 * component's pedestal ids. Reads build one filtered query in CreateFilteredQueryAsync, which the
 * paged list and the beam-order list share, and fill DTOs with names from the project, unit
 * project, pedestal, storage and user repositories. Reports count components by flags and months,
 * or occupied pedestals by area.
 */
using Zalvotia.Ics.Production.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Security.Claims;
using Volo.Abp.Threading;
using Volo.Abp.Users;
using Volo.Abp.Identity; 
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Components;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.PrefabricationYard.Productions.Dtos;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Storages;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Volo.Abp.Caching;
using Volo.Abp;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Zalvotia.Ics.Production.Components
{
    /// <summary>
    /// Besides the inherited get, list, update and delete, it exposes plan, monthly-plan, storage
    /// and spray-curing moves, each as a submit method paired with a method that undoes it, plus
    /// read-only reports.
    /// </summary>
    public class ProductionComponentAppService :
                CrudAppService<ProductionComponent, ProductionComponentDto, Guid, ProductionComponentGetListInput, CreateProductionComponentDto, UpdateProductionComponentDto>,
        IProductionComponentAppService
    {
        /// <summary>
        /// Resolved through ABP's lazy service provider on each access instead of through the
        /// constructor. It is only read when names are filled into DTOs.
        /// </summary>
        protected IUnitProjectRepository UnitProjectRepository => LazyServiceProvider.GetRequiredService<IUnitProjectRepository>();

        /// <summary>
        /// The base CRUD methods check these permission names. CreateAsync and CreateListAsync also
        /// check the update name when they overwrite existing rows.
        /// </summary>
        protected override string CreatePolicyName { get; set; } = "Production.ProductionComponent.Create";
        protected override string UpdatePolicyName { get; set; } = "Production.ProductionComponent.Update";
        protected override string DeletePolicyName { get; set; } = "Production.ProductionComponent.Delete";
        /// <summary>
        /// _repository is the same instance passed to the base class as Repository, so queries
        /// through either one reach the same component store.
        /// </summary>
        private readonly IProductionComponentRepository _repository;
        private readonly IProjectInfoRepository _projectInfoRepository;
        private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
        private readonly IIdentityUserRepository _userRepository;
        private readonly IPrefabricationYardProductionTypeRepository _productionTypeRepository;
        private readonly IPrefabricationYardPedestalGroupRepository _pedestalGroupRepository;
        private readonly IPrefabricationYardPedestalAreaRepository _pedestalAreaRepository;
        private readonly IPrefabricationYardStorageRepository _storageRepository;
        /// <summary>
        /// Each repository is kept for name lookups or for the pedestal slot changes made by the
        /// storage methods.
        /// </summary>
        public ProductionComponentAppService(
            IProductionComponentRepository repository,
            IProjectInfoRepository projectInfoRepository,
            IPrefabricationYardPedestalRepository pedestalRepository,
            IIdentityUserRepository userRepository,
            IPrefabricationYardProductionTypeRepository productionTypeRepository,
            IPrefabricationYardPedestalGroupRepository pedestalGroupRepository,
            IPrefabricationYardPedestalAreaRepository pedestalAreaRepository,
            IPrefabricationYardStorageRepository storageRepository) : base(repository)
        {


            // With this set, every L["..."] key used in the exception messages below is resolved
            // against the production resource.
            LocalizationResource = typeof(Localization.ProductionResource);
            _repository = repository;
            _projectInfoRepository = projectInfoRepository;
            _pedestalRepository = pedestalRepository;
            _userRepository = userRepository;
            _productionTypeRepository = productionTypeRepository;
            _pedestalGroupRepository = pedestalGroupRepository;
            _pedestalAreaRepository = pedestalAreaRepository;
            _storageRepository = storageRepository;
        }

        /// <summary>
        /// Works as an upsert. If a component with the same ProjectId, UnitProjectId, PartProjectId
        /// and No exists, it is overwritten instead of a duplicate being inserted.
        /// </summary>
        public override async Task<ProductionComponentDto> CreateAsync(CreateProductionComponentDto input)
        {
            // The create permission is required in both branches. The update branch also requires
            // the update permission.
            await CheckCreatePolicyAsync();
            var entity = await _repository.FirstOrDefaultAsync(x => x.ProjectId == input.ProjectId && x.UnitProjectId == input.UnitProjectId && x.PartProjectId == input.PartProjectId && x.No == input.No);
            if (entity == null)
            {
                entity = await MapToEntityAsync(input);

                entity = await _repository.InsertAsync(entity);
            }
            else
            {
                await CheckUpdatePolicyAsync();
                // The create input is passed as the update DTO type, so the update mapping is
                // applied onto the found entity and its Id stays the same.
                entity = ObjectMapper.Map<UpdateProductionComponentDto, ProductionComponent>(input, entity);
                entity = await _repository.UpdateAsync(entity);
            }
                
            // The result goes through the single-item mapping, so the returned DTO carries
            // looked-up names the same way GetAsync does.
            return await MapToGetOutputDtoAsync(entity);
        }
        /// <summary>
        /// Bulk upsert with the same natural key as CreateAsync. New rows are sent in one
        /// InsertManyAsync call and changed rows in one UpdateManyAsync call.
        /// </summary>
        public virtual async Task CreateListAsync(List<CreateProductionComponentDto> input)
        {
            await CheckCreatePolicyAsync();
            // Every component is loaded into memory once, so matching each input row against
            // stored rows costs no further queries.
            var entities = await _repository.GetListAsync();
            var updateEntities = new List<ProductionComponent>();
            var insertEntities = new List<ProductionComponent>();
            foreach (var dto in input)
            {
                // Only the pending insert list is checked here. A second input row whose key is
                // new is skipped, so the first row with that key wins. For keys already stored,
                // each occurrence is mapped onto the same entity in turn, so the last one's values
                // remain.
                if (!insertEntities.Any(x => x.ProjectId == dto.ProjectId && x.UnitProjectId == dto.UnitProjectId && x.PartProjectId == dto.PartProjectId && x.No == dto.No))
                {
                    var entity = entities.FirstOrDefault(x => x.ProjectId == dto.ProjectId && x.UnitProjectId == dto.UnitProjectId && x.PartProjectId == dto.PartProjectId && x.No ==dto.No);
                    if (entity == null)
                    {
                        entity = await MapToEntityAsync(dto);
                        insertEntities.Add(entity);
                    }
                    else
                    {
                        entity = ObjectMapper.Map<UpdateProductionComponentDto, ProductionComponent>(dto, entity);
                        updateEntities.Add(entity);
                    }
                }
                
            }
            
            // An empty input list, or one whose rows were all skipped, writes nothing and checks
            // no update permission.
            if (insertEntities.Count > 0)
            {
                await _repository.InsertManyAsync(insertEntities);
            }
            if (updateEntities.Count > 0)
            {
                // The update permission is checked only after the inserts have been issued, and
                // only when at least one stored row is being overwritten.
                await CheckUpdatePolicyAsync();
                await _repository.UpdateManyAsync( updateEntities);
            }
        }
        /// <summary>
        /// Builds the query behind the paged list and GetBeamOrderListAsync. Status picks a stage
        /// filter from two switches, then optional field filters are added with WhereIf.
        /// </summary>
        protected override async Task<IQueryable<ProductionComponent>> CreateFilteredQueryAsync(ProductionComponentGetListInput input)
        {
            var query = await _repository.GetQueryableAsync();
            // For the storage and spray-curing statuses listed here, rows with IsXinBang set are
            // excluded first. The second switch then adds that status's own condition on top.
            switch (input.Status)
            {
                case ProductionComponentRequestStatus.IsPouringAndNoSprayCuring:
                case ProductionComponentRequestStatus.IsSprayCuringYes:
                case ProductionComponentRequestStatus.IsSprayCuringEndYes:
                case ProductionComponentRequestStatus.IsSprayCuringEndNo:
                case ProductionComponentRequestStatus.IsSprayCuringEndAndNoInStorage:
                case ProductionComponentRequestStatus.IsSprayCuringEndAndInStorageYes:
                case ProductionComponentRequestStatus.IsSprayCuringEndAndInStorageOver30Days:
                case ProductionComponentRequestStatus.OutStorageYes:
                case ProductionComponentRequestStatus.OutStoragePlanYes:
                case ProductionComponentRequestStatus.OutStorage:
                case ProductionComponentRequestStatus.OutStorageNoAndOutStoragePlanYes:
                case ProductionComponentRequestStatus.OutStorageNoAndIsOutStoragePlanYes:
                case ProductionComponentRequestStatus.No2:
                    query = query.Where(x => !x.IsXinBang);
                    break;
            }
            // Each status maps to a combination of the stage flags. Statuses not listed, or the
            // default, add no stage condition.
            switch (input.Status)
            {
                case ProductionComponentRequestStatus.No:
                    query = query.Where(x => !x.IsMonthlyPlan && !x.IsPlan);
                    break;
                case ProductionComponentRequestStatus.IsMonthlyPlanYes:
                    query = query.Where(x => x.IsMonthlyPlan);
                    break;
                case ProductionComponentRequestStatus.IsMonthlyPlanNo:
                    query = query.Where(x => x.IsMonthlyPlan && !x.IsWeeklyPlan);
                    break;
                case ProductionComponentRequestStatus.IsWeeklyPlanYes:
                    query = query.Where(x => x.IsWeeklyPlan);
                    break;
                case ProductionComponentRequestStatus.IsWeeklyPlanNo:
                    // Only when this feature is enabled does the status also require IsWeeklyPlan.
                    // Either way it requires that the row is not yet planned.
                    if (await FeatureChecker.IsEnabledAsync("Ics.Production.EnableMonthlyWeeklyPlan"))
                        query = query.Where(x => x.IsWeeklyPlan);
                    query = query.Where(x => !x.IsPlan);
                    break;
                case ProductionComponentRequestStatus.IsPlanYes:
                    query = query.Where(x => x.IsPlan);
                    break;
                case ProductionComponentRequestStatus.IsBindingNo:
                    query = query.Where(x => x.IsPlan && !x.IsBinding);
                    break;
                case ProductionComponentRequestStatus.IsBindingYes:
                    query = query.Where(x => x.IsBinding);
                    break;
                case ProductionComponentRequestStatus.IsBindingEndYes:
                    query = query.Where(x => x.IsBindingEnd);
                    break;
                case ProductionComponentRequestStatus.IsBindingEndNo:
                    query = query.Where(x => x.IsBinding && !x.IsBindingEnd);
                    break;
                case ProductionComponentRequestStatus.InspectionStepYes:
                    query = query.Where(x => x.IsBindingEnd && !x.IsFramework);
                    break;
                case ProductionComponentRequestStatus.InspectionStepFrameworkYes:
                    query = query.Where(x => x.IsFramework);
                    break;
                case ProductionComponentRequestStatus.InspectionStepFrameworkEndYes:
                    query = query.Where(x => x.IsFrameworkEnd);
                    break;
                case ProductionComponentRequestStatus.InspectionStepFrameworkEndNo:
                    query = query.Where(x => x.IsFramework && !x.IsFrameworkEnd);
                    break;
                case ProductionComponentRequestStatus.InspectionStepFrameworkEndYesAndCleanRMNo:
                    query = query.Where(x => x.IsFramework && !x.IsFrameworkEnd && x.InspectionStep == ProductionInspectionType.CleanRM);
                    break;
                case ProductionComponentRequestStatus.InspectionStepCleanRMNoAndNo:
                    query = query.Where(x => x.IsFramework && !x.IsFrameworkEnd && x.InspectionStep == ProductionInspectionType.PartRM);
                    break;
                case ProductionComponentRequestStatus.InspectionStepRMQM:
                    // With the feature enabled, rows must also be at the RMQM inspection step.
                    // Without it, only the framework-started-but-not-ended condition applies.
                    if (await FeatureChecker.IsEnabledAsync("Ics.Production.EnableInspectionRMQM"))
                        query = query.Where(x => x.InspectionStep == ProductionInspectionType.RMQM);
                    query = query.Where(x => x.IsFramework && !x.IsFrameworkEnd);
                    break;
                case ProductionComponentRequestStatus.InStorageYes:
                    query = query.Where(x => x.IsPouringOrder);
                    break;
                case ProductionComponentRequestStatus.InStorageOne:
                    query = query.Where(x => !x.IsInStorage && x.IsFrameworkEnd && !x.IsPouringOrder);
                    break;
                case ProductionComponentRequestStatus.InStorageNoAndBeamYes:
                    query = query.Where(x => !x.IsInStorage && x.IsPouringOrder && x.PouringOrderStep == ProductionPouringOrderType.BeamYes && !x.IsPouring);
                    break;
                case ProductionComponentRequestStatus.InStorageNoAndPouringYes:
                    query = query.Where(x => x.IsPouring);
                    break;
                case ProductionComponentRequestStatus.IsPouringEndYes:
                    query = query.Where(x => x.IsPouringEnd);
                    break;
                case ProductionComponentRequestStatus.IsPouringEndNo:
                    query = query.Where(x => x.IsPouring && !x.IsPouringEnd);
                    break;
                case ProductionComponentRequestStatus.IsPouringAndNoSprayCuring:
                    query = query.Where(x => x.IsPouringEnd && !x.IsSprayCuring);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringYes:
                    query = query.Where(x => x.IsSprayCuring);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringEndYes:
                    query = query.Where(x => x.IsSprayCuringEnd);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringEndNo:
                    query = query.Where(x => x.IsSprayCuring && !x.IsSprayCuringEnd);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringEndAndNoInStorage:
                    query = query.Where(x => x.IsSprayCuring && !x.IsInStorage);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringEndAndInStorageYes:
                    query = query.Where(x => x.IsInStorage);
                    break;
                case ProductionComponentRequestStatus.IsSprayCuringEndAndInStorageOver30Days:
                    // DateTime.Today is read when the query is built. A row stored at any time
                    // before midnight thirty days ago matches, as long as it has not gone out of
                    // storage.
                    query = query.Where(x => x.IsInStorage && !x.IsOutStorage && x.InStorageTime < DateTime.Today.AddDays(-30));
                    break;
                case ProductionComponentRequestStatus.OutStorageYes:
                    query = query.Where(x => x.IsPlan && !x.IsInStorage);
                    break;
                case ProductionComponentRequestStatus.OutStorageNoAndOutStoragePlanYes:
                    query = query.Where(x => x.IsInStorage && !x.IsOutStoragePlan);
                    break;
                case ProductionComponentRequestStatus.OutStorageNoAndIsOutStoragePlanYes:
                    query = query.Where(x => x.IsOutStoragePlan);
                    break;
                case ProductionComponentRequestStatus.OutStoragePlanYes:
                    // With the feature enabled, rows must also have an out-storage plan. Otherwise
                    // any row in storage and not yet out matches.
                    if (await FeatureChecker.IsEnabledAsync("Ics.Production.EnableOutStoragePlan"))
                        query = query.Where(x => x.IsOutStoragePlan);
                    query = query.Where(x => x.IsInStorage && !x.IsOutStorage);
                    break;
                case ProductionComponentRequestStatus.OutStorage:
                    query = query.Where(x => x.IsOutStorage);
                    break;
                case ProductionComponentRequestStatus.No2:
                    query = query.Where(x => x.IsInStorage && !x.IsOutStorage);
                    break;
                default:
                    break;
            }

            // CurrentState is compared only when the caller supplies it, so a null input does not
            // filter rows to a null state.
            if (input.CurrentState.HasValue)
            {
                query = query.Where(_ => _.CurrentState == input.CurrentState);
            }
            // SkipIds is a comma-separated list. Empty or blank entries become Guid.Empty, and an
            // entry that is not a GUID makes Guid.Parse throw. For example "a,,b" with two GUIDs
            // gives three ids, the middle one Guid.Empty.
            var skipIds = input.SkipIds == null || input.SkipIds.Length == 0 ? Array.Empty<Guid>() : input.SkipIds.Split(',').Select(item => (!item.IsNullOrWhiteSpace() ? Guid.Parse(item) : Guid.Empty)).ToArray();
            return query
                .WhereIf(input.ProjectId.HasValue, x => x.ProjectId == input.ProjectId)
                .WhereIf(input.UnitProjectId.HasValue, x => x.UnitProjectId == input.UnitProjectId)
                .WhereIf(input.PartProjectId.HasValue, x => x.PartProjectId == input.PartProjectId)
                .WhereIf(input.GroupId.HasValue, x => x.GroupId == input.GroupId)
                .WhereIf(input.Type != null, x => x.Type == input.Type)
                .WhereIf(!input.No.IsNullOrWhiteSpace(), _ => _.No.Contains(input.No))
                .WhereIf(!input.BeamOrder.IsNullOrWhiteSpace(), _ => _.BeamOrder == input.BeamOrder)
                
                .WhereIf(!input.StraddleType.IsNullOrWhiteSpace(), _ => _.StraddleType.Contains(input.StraddleType))
                .WhereIf(input.IsBinding != null, _ => _.IsBinding == input.IsBinding.Value)
                .WhereIf(skipIds.Length != 0, _ => !skipIds.Contains(_.Id))
                ;
        }
        /// <summary>
        /// Delegates to the base list, which filters through CreateFilteredQueryAsync, sorts,
        /// pages, and fills names through MapToGetListOutputDtosAsync.
        /// </summary>
        public override async Task<PagedResultDto<ProductionComponentDto>> GetListAsync(ProductionComponentGetListInput input)
        {
            return await base.GetListAsync(input);
        }
        /// <summary>
        /// Fills names for a whole page at once. It loads the Production projects and unit projects
        /// and all pedestals and storages with four queries, then matches each DTO in memory, so
        /// the query count does not grow with page size.
        /// </summary>
        protected override async Task<List<ProductionComponentDto>> MapToGetListOutputDtosAsync(List<ProductionComponent> entities)
        {
            var projectInfos = await _projectInfoRepository.GetListAsync(_ => _.SysNo == "Production");
            var unitProjects = await UnitProjectRepository.GetListAsync(_ => _.SysNo == "Production");
            var pedestals = await _pedestalRepository.GetListAsync();
            var storages = await _storageRepository.GetListAsync();
            var dtos = ObjectMapper.Map<List<ProductionComponent>, List<ProductionComponentDto>>(entities);
            foreach (var dto in dtos) {
                var projectInfo = projectInfos.FirstOrDefault(x=>x.Id == dto.ProjectId);
                if (projectInfo != null)
                {
                    dto.ProjectName = projectInfo.Name;
                }

                var unitProject = unitProjects.FirstOrDefault(x => x.Id == dto.UnitProjectId);
                if (unitProject != null)
                {
                    dto.UnitProjectName = unitProject.Name;
                }

                if (dto.PlanPedestalId != null)
                {
                    var pedestal = pedestals.FirstOrDefault(x => x.Id == dto.PlanPedestalId);
                    if (pedestal != null) 
                    {
                        dto.PlanPedestalName = pedestal.Name;
                    }
                }

                if (dto.InStoragePedestalId != null)
                {
                    var pedestal = pedestals.FirstOrDefault(x => x.Id == dto.InStoragePedestalId);
                    if (pedestal != null)
                    {
                        dto.InStoragePedestalName = pedestal.Name;
                    }
                }
                if (dto.InStorageStorageId != null)
                {
                    var storage = storages.FirstOrDefault(x => x.Id == dto.InStorageStorageId.Value);
                    if (storage != null)
                    {
                        dto.InStorageStorageName = storage.Name;
                    }
                }

                // Unlike the single-item mapping, PedestalName here always takes the pedestal's
                // Name, even when the component sits in the second slot.
                if (dto.PedestalId != null)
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
        /// <summary>
        /// Fills names one lookup at a time. Each non-null id costs one query, so a component with
        /// every user id set makes eight user lookups.
        /// </summary>
        protected override async Task<ProductionComponentDto> MapToGetOutputDtoAsync(ProductionComponent entity)
        {
            var dto  = await base.MapToGetOutputDtoAsync(entity);
            
            // Runs even when the project is not found. A missing project simply leaves ProjectName
            // as mapped.
            var projectInfo = await _projectInfoRepository.FindAsync(x => x.Id == dto.ProjectId);
            if (projectInfo != null)
            {
                dto.ProjectName = projectInfo.Name;
            }

            if (dto.UnitProjectId != null)
            {
                var unitProject = await UnitProjectRepository.FindAsync(dto.UnitProjectId.Value);
                if (unitProject != null)
                {
                    dto.UnitProjectName = unitProject.Name;
                }
            }
            if (dto.PedestalId != null)
            {
                var pedestal = await _pedestalRepository.FindAsync(x => x.Id == dto.PedestalId.Value);
                if (pedestal != null)
                {
                    // A pedestal can hold two components. When this component is in the second
                    // slot, the name for that slot, Name2, is shown.
                    if (dto.Id == pedestal.ComponentId2)
                    {
                        dto.PedestalName = pedestal.Name2;
                    }
                    else
                    {
                        dto.PedestalName = pedestal.Name;
                    }

                }
            }
            if (dto.PlanPedestalId != null)
            {
                var pedestal = await _pedestalRepository.FindAsync(x => x.Id == dto.PlanPedestalId.Value);
                if (pedestal != null)
                {
                    dto.PlanPedestalName = pedestal.Name;
                }
            }
            if (dto.BindingUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.BindingUserId.Value);
                if (user != null)
                {
                    dto.BindingUserName = user.Name;
                }
            }

            if (dto.BindingEndUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.BindingEndUserId.Value);
                if (user != null)
                {
                    dto.BindingEndUserName = user.Name;
                }
            }
            if (dto.FrameworkUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.FrameworkUserId.Value);
                if (user != null)
                {
                    dto.FrameworkUserName = user.Name;
                }
            }

            if (dto.FrameworkEndUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.FrameworkEndUserId.Value);
                if (user != null)
                {
                    dto.FrameworkEndUserName = user.Name;
                }
            }
            if (dto.SprayCuringUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.SprayCuringUserId.Value);
                if (user != null)
                {
                    dto.SprayCuringUserName = user.Name;
                }
            }

            if (dto.SprayCuringEndUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.SprayCuringEndUserId.Value);
                if (user != null)
                {
                    dto.SprayCuringEndUserName = user.Name;
                }
            }
            if (dto.PouringUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.PouringUserId.Value);
                if (user != null)
                {
                    dto.PouringUserName = user.Name;
                }
            }

            if (dto.PouringEndUserId != null)
            {
                var user = await _userRepository.FindAsync(dto.PouringEndUserId.Value);
                if (user != null)
                {
                    dto.PouringEndUserName = user.Name;
                }
            }
            if (dto.InStoragePedestalId != null)
            {
                var pedestal = await _pedestalRepository.FindAsync(x => x.Id == dto.InStoragePedestalId);
                if (pedestal != null)
                {
                    dto.InStoragePedestalName = pedestal.Name;
                }
            }
            if (dto.InStorageStorageId != null)
            {
                var storage = await _storageRepository.FindAsync(x => x.Id == dto.InStorageStorageId);
                if (storage != null)
                {
                    dto.InStorageStorageName = storage.Name;
                }
            }
            return dto;
        }

        /// <summary>
        /// Returns every production type without filtering. GetPedestalStateListAsync also uses
        /// this list as its set of report rows.
        /// </summary>
        public virtual async Task<IEnumerable<PrefabricationYardProductionTypeDto>> GetComponentTypeListAsync()
        {
            var list  = await _productionTypeRepository.GetListAsync();
            return ObjectMapper.Map<IEnumerable<PrefabricationYardProductionType>,IEnumerable<PrefabricationYardProductionTypeDto>>(list);
        }
        /// <summary>
        /// Marks one component as planned. It is rejected if it is already planned or already in
        /// storage. The chosen pedestal becomes both the plan pedestal and the current PedestalId,
        /// while the pedestal entity itself is left unchanged.
        /// </summary>
        public virtual async Task SubmitPlanAsync(Guid id, DateTime time, string remark, Guid? pedestalId)
        {
            // GetAsync throws when the id does not exist, so no null check is needed below.
            var component = await _repository.GetAsync(id, true);
            if (component.IsPlan)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsPlan", component.No], logLevel: LogLevel.Warning);
            }
            if (component.IsInStorage)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", component.No], logLevel: LogLevel.Warning);
            }
            component.IsPlan = true;
            component.PlanTime = time;
            component.PlanRemark = remark;
            component.PlanPedestalId = pedestalId;
            component.PedestalId = pedestalId;
            await _repository.UpdateAsync( component);
        }
        /// <summary>
        /// Clears the plan on several components. All rows are checked before any is changed, so
        /// one invalid id rejects the whole batch.
        /// </summary>
        public virtual async Task DeletePlanAsync(Guid[] ids)
        {
            var components = await _repository.GetListAsync(x => ids.Contains(x.Id));
            // Ids that match no row are ignored. The call fails only when none of the ids match.
            if (components == null || components.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentCanNotEmpty"], logLevel: LogLevel.Warning);
            }
            if (components.Any(x => !x.IsPlan))
            {
                // The message lists every offending No joined by ", ", for example "A1, A3" when
                // those two were never planned.
                var sb = new StringBuilder();
                foreach (var component in components.Where(x => !x.IsPlan))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(component.No);
                }
                throw new UserFriendlyException(L["ProductionComponentPlanCheckNoIsPlan", sb.ToString()], logLevel: LogLevel.Warning);
            }
            if (components.Any(x => x.IsInStorage))
            {
                var sb = new StringBuilder();
                foreach (var component in components.Where(x => x.IsInStorage))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(component.No);
                }
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", sb.ToString()], logLevel: LogLevel.Warning);
            }
            foreach (var component in components)
            {
                component.IsPlan = false;
                // The plan time is reset to DateTime.MinValue rather than null, so time-window
                // filters on PlanTime no longer match these rows.
                component.PlanTime = DateTime.MinValue;
                component.PlanRemark = "";
                component.PlanPedestalId = null;
                component.PedestalId = null;
            }
            
            await _repository.UpdateManyAsync( components);
        }

        /// <summary>
        /// Sets the monthly plan flag and time. Calling it again on a component already in the
        /// monthly plan is rejected with the same message key as a repeated plan.
        /// </summary>
        public virtual async Task SubmitMonthlyPlanAsync(Guid id, DateTime time)
        {
            var component = await _repository.GetAsync(id, true);
            if (component.IsMonthlyPlan)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsPlan", component.No], logLevel: LogLevel.Warning);
            }
            component.IsMonthlyPlan = true;
            component.MonthlyPlanTime = time;
            await _repository.UpdateAsync( component);
        }
        /// <summary>
        /// Undoes the monthly plan only while the component has no weekly or full plan on top of
        /// it. The checks run in that order, so the first failing one decides the message.
        /// </summary>
        public virtual async Task DeleteMonthlyPlanAsync(Guid id)
        {
            var component = await _repository.GetAsync(id, true);
            if (!component.IsMonthlyPlan)
            {
                throw new UserFriendlyException(L["ComponentIsNotMonthlyPlan", component.No], logLevel: LogLevel.Warning);
            }
            if (component.IsWeeklyPlan)
            {
                throw new UserFriendlyException(L["ComponentIsWeeklyPlan", component.No], logLevel: LogLevel.Warning);
            }
            if (component.IsPlan)
            {
                throw new UserFriendlyException(L["ComponentIsPlan", component.No], logLevel: LogLevel.Warning);
            }
            component.IsMonthlyPlan = false;
            // MonthlyPlanTime is nullable, unlike PlanTime, so it is cleared to null.
            component.MonthlyPlanTime = null;
            await _repository.UpdateAsync(component);
        }
        /// <summary>
        /// Moves a component into storage. It frees the plan pedestal, then places the component on
        /// the first free slot of the target pedestal. InStoragePedestalTop records which slot was
        /// used so the out-storage methods can find it again.
        /// </summary>
        public async Task SubmitInStorageAsync(Guid id, DateTime time, string remark, Guid? pedestalId)
        {
            var component = await _repository.GetAsync(id, true);
            if (component.IsInStorage)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", component.No], logLevel: LogLevel.Warning);
            }
            if (component.PlanPedestalId != null)
            {
                // The plan pedestal is marked Free and its first slot cleared whatever it held.
                // This update is issued before the target pedestal is checked below.
                var oldPedestal = await _pedestalRepository.GetAsync(component.PlanPedestalId.Value, true);
                oldPedestal.ComponentId = null;
                oldPedestal.State = PrefabricationYardPedestalState.Free;
                await _pedestalRepository.UpdateAsync( oldPedestal);
            }
            component.IsInStorage = true;
            component.InStorageTime = time;
            component.InStorageRemark = remark;
            component.InStoragePedestalId = pedestalId;
            component.PedestalId = pedestalId;
            if (component.InStoragePedestalId != null)
            {
                var pedestal = await _pedestalRepository.GetAsync(component.InStoragePedestalId.Value, true);
                // The first slot is filled first and counts as the bottom. The second slot, the
                // top, is used only when the first is taken. For example, on an empty pedestal two
                // calls put the first component at the bottom and the second on top, and a third
                // throws.
                if (pedestal.ComponentId == null)
                {
                    pedestal.ComponentId = component.Id;
                    pedestal.ComponentCode = component.No;
                    component.InStoragePedestalTop = false;
                }
                else if(pedestal.ComponentId2 == null)
                {
                    pedestal.ComponentId2 = component.Id;
                    pedestal.ComponentCode2 = component.No;
                    component.InStoragePedestalTop = true;
                }
                else
                {
                    throw new UserFriendlyException(L["PedestalIsOccupied"], logLevel: LogLevel.Warning);
                }
                
                await _pedestalRepository.UpdateAsync( pedestal);
            }
            await _repository.UpdateAsync( component);
        }
        /// <summary>
        /// Undoes storage for several components. Each one is removed from its storage slot and put
        /// back on its plan pedestal's first slot, and its PedestalId reverts to PlanPedestalId.
        /// </summary>
        public async Task DeleteInStorageAsync(Guid[] ids)
        {
            var components = await _repository.GetListAsync(x => ids.Contains(x.Id));
            if (components == null || components.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentCanNotEmpty"], logLevel: LogLevel.Warning);
            }
            var pedestals = new List<PrefabricationYardPedestal>();
            foreach (var component in components)
            {
               
                if (component.InStoragePedestalId != null)
                {
                    var inStoragePedestal = await _pedestalRepository.GetAsync(component.InStoragePedestalId.Value, true);
                    // The second slot is checked first. A pedestal whose slots both hold other
                    // components is still added to the update list, unchanged.
                    if (inStoragePedestal.ComponentId2 == component.Id)
                    {
                        inStoragePedestal.ComponentId2 = null;
                        inStoragePedestal.ComponentCode2 = null;
                    }
                    else if (inStoragePedestal.ComponentId == component.Id)
                    {
                        inStoragePedestal.ComponentId = null;
                        inStoragePedestal.ComponentCode = null;
                    }
                    pedestals.Add(inStoragePedestal);
                }
                if (component.PlanPedestalId != null)
                {
                    var pedestal = await _pedestalRepository.GetAsync(component.PlanPedestalId.Value, true);
                    // Returning to the plan pedestal needs its first slot empty. If any component
                    // holds it, the whole batch throws before either UpdateManyAsync call below
                    // runs.
                    if (pedestal.ComponentId != null)
                    {
                        throw new UserFriendlyException(L["DeleteOutStorageErrorPedestalIsOccupied", component.No, pedestal.Name], logLevel: LogLevel.Warning);
                    }
                    pedestal.ComponentId = component.Id;
                    pedestal.ComponentCode = component.No;
                    // The plan pedestal is marked Occupied again, the reverse of the Free set when
                    // the component went into storage.
                    pedestal.State = PrefabricationYardPedestalState.Occupied;
                    pedestals.Add(pedestal);
                }
                component.IsInStorage = false;
                component.InStorageTime = DateTime.MinValue;
                component.InStorageRemark = "";
                component.InStoragePedestalId = null;
                component.PedestalId = component.PlanPedestalId;
            }
            // Pedestals are written before components, both in one batch each after the loop.
            await _pedestalRepository.UpdateManyAsync( pedestals);
            await _repository.UpdateManyAsync( components);
        }

        /// <summary>
        /// Marks a component as shipped out. It vacates the storage slot recorded by
        /// InStoragePedestalTop but keeps InStoragePedestalId, so DeleteOutStorageAsync can put it
        /// back in the same place.
        /// </summary>
        public async Task SubmitOutStorageAsync(Guid id, DateTime time, string remark)
        {
            var component = await _repository.GetAsync(id, true);
            if (component.InStoragePedestalId != null)
            {
                var pedestal = await _pedestalRepository.GetAsync(component.InStoragePedestalId.Value, true);
                if (component.InStoragePedestalTop)
                {
                    // The slot is cleared only if it still holds this component, so a slot already
                    // reused by another component is left alone.
                    if (pedestal.ComponentId2 == component.Id)
                    {
                        pedestal.ComponentId2 = null;
                        pedestal.ComponentCode2 = null;
                    }
                }
                else if (pedestal.ComponentId == component.Id)
                {
                    pedestal.ComponentId = null;
                    pedestal.ComponentCode = null;
                }
                
                await _pedestalRepository.UpdateAsync( pedestal);
            }
            component.IsOutStorage = true;
            component.OutStorageTime = time;
            component.OutStorageRemark = remark;
            // Only the current pedestal is cleared. InStoragePedestalId and InStoragePedestalTop
            // stay set for the undo.
            component.PedestalId = null;
            await _repository.UpdateAsync( component);
        }
        /// <summary>
        /// Reverses out-storage for several components by putting each back into the slot it left.
        /// The batch fails if that slot has been reused.
        /// </summary>
        public async Task DeleteOutStorageAsync(Guid[] ids)
        {
            var components = await _repository.GetListAsync(x => ids.Contains(x.Id));
            if (components == null || components.Count < 1)
            {
                throw new UserFriendlyException(L["ProductionComponentCanNotEmpty"], logLevel: LogLevel.Warning);
            }
            var pedestals = new List<PrefabricationYardPedestal>();
            foreach (var component in components)
            {
                if (component.InStoragePedestalId!= null)
                {
                    var pedestal = await _pedestalRepository.GetAsync(component.InStoragePedestalId.Value, true);
                    if (component.InStoragePedestalTop)
                    {
                        if (pedestal.ComponentId2 != null)
                        {
                            // The message uses Name2 for the top slot and Name for the bottom,
                            // matching how the single-item mapping names the slots.
                            throw new UserFriendlyException(L["DeleteOutStorageErrorPedestalIsOccupied", component.No, pedestal.Name2], logLevel: LogLevel.Warning);
                        }
                        pedestal.ComponentId2 = component.Id;
                        pedestal.ComponentCode2 = component.No;
                    }
                    else
                    {
                        if (pedestal.ComponentId != null)
                        {
                            throw new UserFriendlyException(L["DeleteOutStorageErrorPedestalIsOccupied", component.No, pedestal.Name], logLevel: LogLevel.Warning);
                        }
                        pedestal.ComponentId = component.Id;
                        pedestal.ComponentCode = component.No;
                    }
                    pedestals.Add(pedestal);
                }
                component.IsOutStorage = false;
                component.OutStorageTime = DateTime.MinValue;
                component.OutStorageRemark = "";
                // The current pedestal returns to the storage pedestal. It stays null if the
                // component was not stored on a pedestal.
                component.PedestalId = component.InStoragePedestalId;
            }
            await _pedestalRepository.UpdateManyAsync( pedestals);
            await _repository.UpdateManyAsync( components);
        }
        /// <summary>
        /// Starts spray curing under its own permission. Calling it again before the end overwrites
        /// the start time and user. It is refused once curing has ended.
        /// </summary>
        public virtual async Task SubmitSprayCuringStartAsync(Guid id, DateTime time)
        {
            await CheckPolicyAsync("Production.SprayCurings.Start");
            var component = await _repository.GetAsync(id, true);
            if (component.IsSprayCuringEnd)
            {
                throw new UserFriendlyException(L["CheckSprayCuringEnd"], logLevel: LogLevel.Warning);   
            }
            component.IsSprayCuring = true;
            component.SprayCuringTime = time;
            // CurrentUser.Id is nullable, so an unauthenticated caller leaves the user id null.
            component.SprayCuringUserId = CurrentUser.Id;
            await _repository.UpdateAsync( component);
        }
        /// <summary>
        /// Ends spray curing. It requires that curing was started, and the end permission is
        /// checked before the component is loaded.
        /// </summary>
        public virtual async Task SubmitSprayCuringEndAsync(Guid id, DateTime time)
        {
            await CheckPolicyAsync("Production.SprayCurings.End");
            var component = await _repository.GetAsync(id, true);
            if (!component.IsSprayCuring)
            {
                throw new UserFriendlyException(L["CheckNoSprayCuringStart"], logLevel: LogLevel.Warning);
            }
            component.IsSprayCuringEnd = true;
            component.SprayCuringEndTime = time;
            component.SprayCuringEndUserId = CurrentUser.Id;
            await _repository.UpdateAsync(component);
        }

        /// <summary>
        /// Returns five totals, optionally limited to one component type. Each count is a separate
        /// query on the same filtered base query, run one after another.
        /// </summary>
        public virtual async Task<ProductionComponentAllCountReportDto> GetCountReportListAsync(string type = null)
        {
            var query = await _repository.GetQueryableAsync();
            query = query.WhereIf(!type.IsNullOrWhiteSpace(), _ => _.Type == type);
            return new ProductionComponentAllCountReportDto()
            {
                AllCount = await _repository.AsyncExecuter.CountAsync(query),
                PlanCount = await _repository.AsyncExecuter.CountAsync(query.Where(_ => _.IsPlan)),
                InStorageCount = await _repository.AsyncExecuter.CountAsync(query.Where(_ => _.IsInStorage)),
                OutStorageCount = await _repository.AsyncExecuter.CountAsync(query.Where(_ => _.IsOutStorage)),
                BindingEndCount = await _repository.AsyncExecuter.CountAsync(query.Where(_ => _.IsBindingEnd)),
            };
        }
        /// <summary>
        /// Counts planned components per calendar month. It starts at the first of the month twelve
        /// months back, so with today in month M it yields thirteen entries, from M-12 through M.
        /// </summary>
        public virtual async Task<ListResultDto<ProductionComponentTimeCountReportDto>> GetPlanReportListAsync(string type = null)
        {
            var query = await _repository.GetQueryableAsync();
            var dtos = new List<ProductionComponentTimeCountReportDto>();
            var startTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-12);
            while (startTime <= DateTime.Today)
            {
                var dto = new ProductionComponentTimeCountReportDto()
                {
                    Time = startTime,
                    Count = await _repository.AsyncExecuter.CountAsync(query.WhereIf(!type.IsNullOrWhiteSpace(), _ => _.Type == type).Where(_ => _.IsPlan && _.PlanTime >= startTime && _.PlanTime < startTime.AddMonths(1)))
                };
                dtos.Add(dto);
                startTime = startTime.AddMonths(1);
            }

            return new ListResultDto<ProductionComponentTimeCountReportDto>(dtos);
        }
        /// <summary>
        /// Same monthly count for storage times. The start is only eleven months back, so this
        /// series has twelve entries, from M-11 through M.
        /// </summary>
        public virtual async Task<ListResultDto<ProductionComponentTimeCountReportDto>> GetInStorageReportListAsync(string type = null)
        {
            var query = await _repository.GetQueryableAsync();
            var dtos = new List<ProductionComponentTimeCountReportDto>();
            var startTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-11);
            while (startTime <= DateTime.Today)
            {
                var dto = new ProductionComponentTimeCountReportDto()
                {
                    Time = startTime,
                    Count = await _repository.AsyncExecuter.CountAsync(query.WhereIf(!type.IsNullOrWhiteSpace(), _ => _.Type == type).Where(_ => _.IsInStorage && _.InStorageTime >= startTime && _.InStorageTime < startTime.AddMonths(1)))
                };
                dtos.Add(dto);
                startTime = startTime.AddMonths(1);
            }

            return new ListResultDto<ProductionComponentTimeCountReportDto>(dtos);
        }

        /// <summary>
        /// Counts occupied pedestal slots per area, with areas ordered by Index. Areas, groups and
        /// pedestals are each loaded once and joined in memory.
        /// </summary>
        public virtual async Task<ListResultDto<InStorageCountReportDto>> GetInStorageCountReportAsync()
        {
            var areas = await _pedestalAreaRepository.GetListAsync();
            var groups = await _pedestalGroupRepository.GetListAsync();
            var pedestals = await _pedestalRepository.GetListAsync();
            var dtos = new List<InStorageCountReportDto>();
            foreach (var area in areas.OrderBy(c => c.Index))
            {
                var groupIdArr = groups.Where(c => c.AreaId == area.Id).Select(c => c.Id).ToArray();
                var pedestalsResult = pedestals.Where(c => groupIdArr.Contains(c.GroupId) && c.ComponentId != null).ToList();
                dtos.Add(new InStorageCountReportDto()
                {
                    TypeName = area.Name,
                    Count = pedestalsResult.Count() + pedestalsResult.Where(c => c.ComponentId2 != null).Count()
                });
            }

            return new ListResultDto<InStorageCountReportDto>(dtos);
        }

        /// <summary>
        /// For each production type, counts components currently in storage and not shipped out,
        /// with one count query per type. Types with no such components still appear with Count 0.
        /// </summary>
        public virtual async Task<ListResultDto<InStorageCountReportDto>> GetPedestalStateListAsync()
        {
            var queryable = await _repository.GetQueryableAsync();
            var query = queryable.Where(_ => _.IsInStorage && !_.IsOutStorage);
            var types = await GetComponentTypeListAsync();

            var dtos = types.Select(c => new InStorageCountReportDto() { Type = c.Code, TypeName = c.Name }).ToList();

            foreach (var dto in dtos)
            {
                // dto.Type is read inside the loop, so each query compares against that row's type
                // code.
                dto.Count = await _repository.AsyncExecuter.CountAsync(query.Where(_ => _.Type == dto.Type));
            }
            return new ListResultDto<InStorageCountReportDto>(dtos);
        }

        /// <summary>
        /// Lists distinct project, straddle type and beam order combinations from the same filtered
        /// query as the main list, paged over the groups rather than over components.
        /// </summary>
        public virtual async Task<PagedResultDto<ProductionComponentBeamOrderDto>> GetBeamOrderListAsync(ProductionComponentGetListInput input)
        {
            var query = await CreateFilteredQueryAsync(input);
            var data = query.GroupBy(_ => new { _.ProjectId, _.StraddleType, _.BeamOrder })
                .OrderBy(_ => _.Key.BeamOrder.Length)
                .ThenBy(_ => _.Key.BeamOrder);
            var dtos = await AsyncExecuter.ToListAsync(data.Skip(input.SkipCount).Take(input.MaxResultCount).Select(g => new ProductionComponentBeamOrderDto()
            {
                ProjectId = g.Key.ProjectId,
                ProjectName ="",
                StraddleType = g.Key.StraddleType,
                BeamOrder = g.Key.BeamOrder
            }));
            // The total counts the groups, matching what was paged.
            var totalCount = await AsyncExecuter.CountAsync(data);
            // All projects are loaded here, without the SysNo filter the list mapping uses. Names
            // are filled in memory and stay empty when no project matches.
            var projectInfos = await _projectInfoRepository.GetListAsync();
            foreach (var dto in dtos)
            {
                var projectInfo = projectInfos.FirstOrDefault(x => x.Id == dto.ProjectId);
                if (projectInfo != null)
                {
                    dto.ProjectName = projectInfo.Name;
                }
            }
            return new PagedResultDto<ProductionComponentBeamOrderDto>(totalCount, dtos);
        }

        /// <summary>
        /// Returns each distinct StraddleType within one part project, using GroupBy keys as a
        /// distinct list. No order is applied.
        /// </summary>
        public virtual async Task<ListResultDto<string>> GetAllStraddleTypeListAsync(GetAllStraddleTypeListInputDto input)
        {
            var query = (await Repository.GetQueryableAsync())
                .Where(_ => _.PartProjectId == input.PartProjectId)
                .GroupBy(_ => _.StraddleType).Select(_ => _.Key);
            return new ListResultDto<string>(await AsyncExecuter.ToListAsync(query));
        }
        /// <summary>
        /// Returns each distinct BeamOrder within one part project and straddle type. No order is
        /// applied, unlike the length-then-text order of GetBeamOrderListAsync.
        /// </summary>
        public virtual async Task<ListResultDto<string>> GetAllBeamOrderListAsync(GetAllBeamOrderListInputDto input)
        {
            var query = (await Repository.GetQueryableAsync())
                .Where(_ => _.PartProjectId == input.PartProjectId && _.StraddleType == input.StraddleType)
                .GroupBy(_ => _.BeamOrder).Select(_ => _.Key);
            return new ListResultDto<string>(await AsyncExecuter.ToListAsync(query));
        }
    }
}
