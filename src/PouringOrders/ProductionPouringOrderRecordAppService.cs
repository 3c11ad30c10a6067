/*
 * Serves create, read, update and review operations for concrete pouring order records. Each
 * record is tied to a production component and moves through a step workflow of Pouring, Quality,
 * Security and Over. Create and update set the starting step from the pouring State. The quality
 * and security methods store their own state, stamp the current user and time, and move
 * CurrentStep forward on Agree or back on NotAgree. Every state-changing call then appends a
 * history row through InsertCheckRecordAsync, which GetCheckRecordListAsync reads back, and output
 * DTOs are enriched after mapping with component number, project name and reviewer names from
 * other repositories.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.PouringOrders.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Settings;

namespace Zalvotia.Ics.Production.PouringOrders;

public class ProductionPouringOrderRecordAppService : CrudAppService<ProductionPouringOrderRecord, ProductionPouringOrderRecordDto, Guid, ProductionPouringOrderRecordGetListInput, CreateProductionPouringOrderRecordDto, UpdateProductionPouringOrderRecordDto>, IProductionPouringOrderRecordAppService
{
    /// <summary>
    /// Typed record repository, used for direct loads, updates and GetNewCodeAsync; the base class
    /// holds the same instance as Repository.
    /// </summary>
    private readonly IProductionPouringOrderRecordRepository _repository;
    private readonly IProductionComponentRepository _componentRepository;
    private readonly IIdentityUserRepository _identityUserRepository;
    private readonly IProjectInfoRepository _projectInfoRepository;
    private readonly ISettingProvider _settingProvider;
    /// <summary>
    /// Stores the history rows written by InsertCheckRecordAsync, linked to a pouring record
    /// through RecordId.
    /// </summary>
    private readonly IProductionPouringOrderCheckRecordRepository _checkRecordRepository;

    protected override string CreatePolicyName { get; set; } = "Production.ProductionPouringOrderRecord.Create";
    /// <summary>
    /// This policy also guards UpdateQualityAsync, UpdateSecurityAsync and both CheckAsync
    /// overloads, which call CheckUpdatePolicyAsync rather than a separate review permission.
    /// </summary>
    protected override string UpdatePolicyName { get; set; } = "Production.ProductionPouringOrderRecord.Update";
    protected override string DeletePolicyName { get; set; } = "Production.ProductionPouringOrderRecord.Delete";

    public ProductionPouringOrderRecordAppService(IProductionPouringOrderRecordRepository repository
        , IProductionComponentRepository componentRepository
        , IIdentityUserRepository identityUserRepository
        , IProjectInfoRepository projectInfoRepository
        , ISettingProvider settingProvider
        , IProductionPouringOrderCheckRecordRepository checkRecordRepository) : base(repository)
    {
        // L[...] lookups such as the edit and check rejection messages resolve against this
        // resource, and ObjectMapperContext picks the module whose mappings convert entities and
        // DTOs.
        base.LocalizationResource = typeof(ProductionResource);
        base.ObjectMapperContext = typeof(ProductionApplicationModule);
        _repository = repository;
        _componentRepository = componentRepository;
        _identityUserRepository = identityUserRepository;
        _projectInfoRepository = projectInfoRepository;
        _settingProvider = settingProvider;
        _checkRecordRepository = checkRecordRepository;
    }

    /// <summary>
    /// Adds optional equality filters on top of the base query. Each WhereIf is skipped when its
    /// input value is null, so an input with no values set returns every record.
    /// </summary>
    protected override async Task<IQueryable<ProductionPouringOrderRecord>> CreateFilteredQueryAsync(ProductionPouringOrderRecordGetListInput input)
    {
        var query = await base.CreateFilteredQueryAsync(input);
        query = query
            .WhereIf(input.ProjectId != null, x => x.ProjectId == input.ProjectId)
            .WhereIf(input.State != null, x => x.State == input.State)
            .WhereIf(input.QualityState != null, x => x.QualityState == input.QualityState)
            .WhereIf(input.SecurityState != null, x => x.SecurityState == input.SecurityState)
            .WhereIf(input.IsProduction != null, _ => _.IsProduction == input.IsProduction);
        if(input.QueryType != null)
        {
            switch (input.QueryType)
            {
                case ProductionPouringOrderQueryType.InQuality:
                    break;
                // Security reviewers see only records that passed the earlier gate. With the
                // quality feature enabled that gate is QualityState Agree; otherwise it is the
                // pouring State itself, so quality review is bypassed.
                case ProductionPouringOrderQueryType.InSecurity:
                    if (await FeatureChecker.IsEnabledAsync("Ics.Production.EnablePouringOrderQuality"))
                        query = query.Where(_ => _.QualityState == ProductionPouringOrderCheckState.Agree);
                    else
                        query = query.Where(_ => _.State == ProductionPouringOrderCheckState.Agree);
                    break;
            }
        }

        return query;
    }

    /// <summary>
    /// Loads the user list once and matches reviewer ids in memory instead of querying once per
    /// DTO. Ids with no matching user leave the name unset. Component number and project name are
    /// not filled on this list path, unlike MapToGetOutputDtoAsync.
    /// </summary>
    protected override async Task<List<ProductionPouringOrderRecordDto>> MapToGetListOutputDtosAsync(List<ProductionPouringOrderRecord> entities)
    {
        var res = await base.MapToGetListOutputDtosAsync(entities);
        var users = await _identityUserRepository.GetListAsync();
        foreach (var dto in res)
        {
            if (dto.QualityUserId != null)
            {
                var user = users.FirstOrDefault(x => x.Id == dto.QualityUserId.Value);
                if (user != null)
                    dto.QualityUserName = user.Name;
            }

            if (dto.SecurityUserId != null)
            {
                var user = users.FirstOrDefault(x => x.Id == dto.SecurityUserId.Value);
                if (user != null)
                    dto.SecurityUserName = user.Name;
            }
        }
        return res;
    }
    protected override async Task<ProductionPouringOrderRecordDto> MapToGetOutputDtoAsync(ProductionPouringOrderRecord entity)
    {
        var dto = await base.MapToGetOutputDtoAsync(entity);

        // Single-record enrichment does one lookup per related entity. A missing project yields an
        // empty ProjectName rather than an error.
        var component = await _componentRepository.GetAsync(dto.ComponentId);
        dto.ComponentNo = component != null ? component.No : "";

        var project = await _projectInfoRepository.FindAsync(_ => _.Id == dto.ProjectId);
        dto.ProjectName = project == null ? "" : project.Name;

        if (dto.QualityUserId != null)
        {
            var user = await _identityUserRepository.FindAsync(dto.QualityUserId.Value);
            if (user != null)
            {
                dto.QualityUserName = user.Name;
            }
        }

        if (dto.SecurityUserId != null)
        {
            var user = await _identityUserRepository.FindAsync(dto.SecurityUserId.Value);
            if (user != null)
            {
                dto.SecurityUserName = user.Name;
            }
        }

        return dto;
    }

    /// <summary>
    /// Refuses components already flagged IsPouringOrder. The exception carries the component No as
    /// data for the localized message.
    /// </summary>
    public override async Task<ProductionPouringOrderRecordDto> CreateAsync(CreateProductionPouringOrderRecordDto input)
    {
        await CheckCreatePolicyAsync();
        var component = await _componentRepository.GetAsync(input.ComponentId);
        if (component.IsPouringOrder)
        {
            throw new UserFriendlyException("CreatePouringOrderRecordCheckIsPouringOrderFail", "Ics.Production:100001", null, null, LogLevel.Warning).WithData("No", component.No);
        }

        var entity = await MapToEntityAsync(input);
        // Project, part and unit project ids come from the component, not from the input, so the
        // record always sits in its component's project hierarchy.
        entity.ProjectId = component.ProjectId;
        entity.PartProjectId = component.PartProjectId;
        entity.UnitProjectId = component.UnitProjectId;
        // A record submitted with State Agree goes straight to quality review; any other state
        // leaves it at Pouring. For example, a record saved as Undone stays at Pouring.
        entity.CurrentStep = entity.State == ProductionPouringOrderCheckState.Agree ? ProductionPouringOrderStep.Quality : ProductionPouringOrderStep.Pouring;

        TryToSetTenantId(entity);
        // autoSave flushes the insert so the record is persisted before its first check record is
        // written against entity.Id.
        await Repository.InsertAsync(entity, autoSave: true);
        // The logged step is Quality, the step that follows pouring, and it is recorded whatever
        // State was submitted.
        await InsertCheckRecordAsync(entity.Id, entity.State, ProductionPouringOrderStep.Quality);
        return await MapToGetOutputDtoAsync(entity);
    }

    public override async Task<ProductionPouringOrderRecordDto> UpdateAsync(Guid id, UpdateProductionPouringOrderRecordDto input)
    {
        await CheckUpdatePolicyAsync();

        var entity = await GetEntityByIdAsync(id);
        // Once quality has agreed, the pouring data is frozen. A NotAgree quality result leaves
        // the record editable so it can be corrected and resubmitted.
        if(entity.QualityState == ProductionPouringOrderCheckState.Agree)
        {
            throw new UserFriendlyException(L["CanNotEditQualityStateIsChecked"], null, null, null, LogLevel.Warning);
        }
        await MapToEntityAsync(input, entity);
        // Recomputed as in CreateAsync, so resubmitting with State Agree sends a record rejected
        // by quality back to the Quality step.
        entity.CurrentStep = entity.State == ProductionPouringOrderCheckState.Agree ? ProductionPouringOrderStep.Quality : ProductionPouringOrderStep.Pouring;
        await Repository.UpdateAsync(entity, autoSave: true);
        await InsertCheckRecordAsync(entity.Id, entity.State, ProductionPouringOrderStep.Quality);
        return await MapToGetOutputDtoAsync(entity);
    }

    /// <summary>
    /// Sets the quality outcome without the CurrentStep guard that the quality CheckAsync overload
    /// applies. The reviewer is taken from the current user, and a null remark is stored as empty.
    /// </summary>
    public virtual async Task<ProductionPouringOrderRecordDto> UpdateQualityAsync(Guid id, ProductionPouringOrderCheckState state, DateTime time, string remark)
    {
        await CheckUpdatePolicyAsync();
        var entity = await _repository.GetAsync(id);
        entity.QualityState = state;
        entity.QualityTime = time;
        entity.QualityUserId = CurrentUser.Id;
        entity.QualityRemark = remark ?? "";
        // Agree advances to Security, NotAgree sends the record back to Pouring for rework, and
        // any other state keeps it waiting at Quality.
        entity.CurrentStep = state switch
        {
            ProductionPouringOrderCheckState.Agree => ProductionPouringOrderStep.Security,
            ProductionPouringOrderCheckState.NotAgree => ProductionPouringOrderStep.Pouring,
            _ => ProductionPouringOrderStep.Quality,
        };
        entity = await _repository.UpdateAsync(entity);
        // Logs Security as the step after quality, whatever the outcome.
        await InsertCheckRecordAsync(entity.Id, entity.QualityState, ProductionPouringOrderStep.Security);
        return await MapToGetOutputDtoAsync(entity);
    }

    public virtual async Task<ProductionPouringOrderRecordDto> UpdateSecurityAsync(Guid id, ProductionPouringOrderCheckState state, DateTime time, string slump, string remark)
    {
        await CheckUpdatePolicyAsync();
        var entity = await _repository.GetAsync(id);
        entity.SecurityState = state;
        // Only an agreed security check keeps reviewer, time, remark and slump. Any other state
        // clears them: NotAgree, for example, sets SecurityTime and SecurityUserId to null and
        // Slump to empty, so no earlier approval data remains.
        if(entity.SecurityState == ProductionPouringOrderCheckState.Agree)
        {
            entity.SecurityTime = time;
            entity.SecurityUserId = CurrentUser.Id;
            entity.SecurityRemark = remark ?? "";
            entity.Slump = slump;
        }
        else
        {
            entity.SecurityTime = null;
            entity.SecurityUserId = null;
            entity.SecurityRemark = "";
            entity.Slump = "";
        }
        // NotAgree returns the record to Quality rather than Pouring, and Agree completes it at
        // Over.
        entity.CurrentStep = state switch
        {
            ProductionPouringOrderCheckState.Agree => ProductionPouringOrderStep.Over,
            ProductionPouringOrderCheckState.NotAgree => ProductionPouringOrderStep.Quality,
            _ => ProductionPouringOrderStep.Security,
        };
        entity = await _repository.UpdateAsync(entity);
        await InsertCheckRecordAsync(entity.Id, entity.SecurityState, ProductionPouringOrderStep.Over);
        return await MapToGetOutputDtoAsync(entity);
    }

    /// <summary>
    /// Joins the filtered records to their components and builds one DTO per pair that combines
    /// pouring fields and component fields.
    /// </summary>
    public virtual async Task<PagedResultDto<ProductionComponentPouringOrderRecordDto>> GetComponentListAsync(ProductionPouringOrderRecordGetListInput input)
    {
        var query = await CreateFilteredQueryAsync(input);
        var components = await _componentRepository.GetQueryableAsync();

        //自上而下的联表查询，可以保证查询出来的记录是一对一的，不会出现一个混凝土构件记录跟多个构件记录关联
        var complexQuery = 
            from P in query
            join C in components on P.ComponentId equals C.Id
            select new ProductionComponentPouringOrderRecordDto()
            {
                Id = P.Id,
                Name = P.Name,
                Code = P.Code,
                PouringTime = P.PouringTime,
                ProjectId = P.ProjectId,
                UnitProjectId = P.UnitProjectId,
                PartProjectId = P.PartProjectId,
                ComponentId = P.ComponentId,
                ConsPos = P.ConsPos,
                BetLev = P.BetLev,
                Recipe = P.Recipe,
                ProdMete = P.ProdMete,
                State = P.State,
                Remark = P.Remark,
                QualityState = P.QualityState,
                QualityUserId = P.QualityUserId,
                QualityTime = P.QualityTime,
                QualityRemark = P.QualityRemark,
                SecurityState = P.SecurityState,
                SecurityUserId = P.SecurityUserId,
                SecurityTime = P.SecurityTime,
                SecurityRemark = P.SecurityRemark,
                BlendState = P.BlendState,
                WorkerName = P.WorkerName,

                PedestalId = C.PedestalId,
                Type = C.Type,
                No = C.No,
                BeamOrder = C.BeamOrder,
                StraddleType = C.StraddleType,
                Length = C.Length,
                ExtraProperties = C.ExtraProperties
            };

        // The count comes from the unpaged join, so totalCount reflects every match and not just
        // the page.
        var totalCount = await AsyncExecuter.CountAsync(complexQuery);
        // Sorting is parsed by System.Linq.Dynamic.Core against DTO property names; a blank value
        // falls back to newest PouringTime first. For example, SkipCount 20 and MaxResultCount 10
        // return the third page of ten.
        var queryResult = await AsyncExecuter.ToListAsync(complexQuery.OrderBy(input.Sorting.IsNullOrWhiteSpace() ? "PouringTime desc" : input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount));
        // Project names are looked up only when the page has rows. They are matched in memory
        // against projects whose SysNo is "Production", and rows whose project is not in that set
        // keep no name.
        if (queryResult.Count() > 0) 
        {
            //补充项目名字
            var projects = await _projectInfoRepository.GetListAsync(_=> _.SysNo == "Production");
            foreach(var d in queryResult)
            {
                var project = projects.FirstOrDefault(c => c.Id == d.ProjectId);
                if(project != null) 
                {
                    d.ProjectName = project.Name;
                }
            }
        }

        return new PagedResultDto<ProductionComponentPouringOrderRecordDto>(totalCount, queryResult);
    }

    /// <summary>
    /// Returns the first record found for the component, or null when it has none, so callers can
    /// test whether a pouring order exists.
    /// </summary>
    public virtual async Task<ProductionPouringOrderRecordDto> GetByComponentIdAsync(Guid componentId)
    {
        var entity = await _repository.FirstOrDefaultAsync(_ => _.ComponentId == componentId);
        if (entity == null)
        {
            return null;
        }

        return await MapToGetOutputDtoAsync(entity);
    }

    /// <summary>
    /// Security review overload, accepted only while the record waits at Security; a record still
    /// at Pouring or Quality is rejected with a localized message. Unlike UpdateSecurityAsync, it
    /// keeps the reviewer fields for any state and also stores onsite, slump and recipe values.
    /// </summary>
    public virtual async Task<ProductionPouringOrderRecordDto> CheckAsync(Guid id, ProductionPouringOrderRecordSecurityCheckInputDto input)
    {
        await CheckUpdatePolicyAsync();
        var entity = await _repository.GetAsync(id);
        if (entity.CurrentStep != ProductionPouringOrderStep.Security)
        {
            throw new UserFriendlyException(L["SecurityCanNotCheckedMessage"], null, null, null, LogLevel.Warning);
        }

        entity.SecurityState = input.State;
        entity.SecurityUserId = CurrentUser.Id;
        entity.SecurityTime = input.Time;
        entity.Onsite = input.Onsite;
        entity.OnsiteState = input.OnsiteState;
        entity.Slump = input.Slump;
        entity.SlumpState = input.SlumpState;
        entity.SecurityRemark = input.Remark ?? "";
        // The displayed reviewer name comes from the input, while SecurityUserId is always set
        // from the current user.
        entity.SecurityUserName = input.SecurityUserName;
        entity.Recipe = input.Recipe;

        entity.CurrentStep = entity.SecurityState switch
        {
            ProductionPouringOrderCheckState.Agree => ProductionPouringOrderStep.Over,
            ProductionPouringOrderCheckState.NotAgree => ProductionPouringOrderStep.Quality,
            _ => ProductionPouringOrderStep.Security,
        };
        entity = await _repository.UpdateAsync(entity);
        await InsertCheckRecordAsync(entity.Id, entity.SecurityState, ProductionPouringOrderStep.Over);
        return await MapToGetOutputDtoAsync(entity);
    }

    /// <summary>
    /// Builds an unsaved template for a new record on the component, prefilled with a fresh code,
    /// today's date, the current user as worker and the configured defaults.
    /// </summary>
    public virtual async Task<ProductionPouringOrderRecordDto> GetDefaultAsync(Guid componentId)
    {
        var component = await _componentRepository.GetAsync(componentId);
        var project = await _projectInfoRepository.GetAsync(component.ProjectId);
        // ConsPos copies the component No only when this setting is 1. The default 0, or any other
        // value, leaves it empty.
        var defConsPos = await _settingProvider.GetAsync<int>("Production.DefConsPos", 0);
        var defBetLev = await _settingProvider.GetOrNullAsync("Production.DefBetLev");
        var defRecipe = await _settingProvider.GetOrNullAsync("Production.DefRecipe");
        return new ProductionPouringOrderRecordDto()
        {
            Code = await _repository.GetNewCodeAsync(),
            ProjectName = project.Name,
            ComponentId = component.Id,
            ComponentNo = component.No,
            PouringTime = DateTime.Today,
            WorkerName = CurrentUser.Name,
            ConsPos = defConsPos == 1 ? component.No : "",
            BetLev = defBetLev,
            Recipe = defRecipe
        };
          
    }


    /// <summary>
    /// Quality review overload, accepted only while the record waits at the Quality step.
    /// </summary>
    public virtual async Task<ProductionPouringOrderRecordDto> CheckAsync(Guid id, ProductionPouringOrderRecordQualityCheckInputDto input)
    {
        await CheckUpdatePolicyAsync();
        var entity = await _repository.GetAsync(id);
        if (entity.CurrentStep != ProductionPouringOrderStep.Quality)
        {
            throw new UserFriendlyException(L["QualityCanNotCheckedMessage"], null, null, null, LogLevel.Warning);
        }

        entity.QualityTime = input.QualityTime;
        entity.QualityRemark = input.QualityRemark ?? "";
        entity.QualityState = input.QualityState;
        entity.QualityUserId = CurrentUser.Id;

        //当质检成功时候，安全检查状态要重置为待检查
        if (entity.QualityState == ProductionPouringOrderCheckState.Agree)
        {
            // Agreeing resets security to Undone, so a record coming back from a security
            // rejection must be checked again instead of keeping its old NotAgree.
            entity.SecurityState = ProductionPouringOrderCheckState.Undone;
        }

        // Uses the same transitions as UpdateQualityAsync: Agree moves to Security, NotAgree goes
        // back to Pouring, and anything else stays at Quality.
        entity.CurrentStep = entity.QualityState switch
        {
            ProductionPouringOrderCheckState.Agree => ProductionPouringOrderStep.Security,
            ProductionPouringOrderCheckState.NotAgree => ProductionPouringOrderStep.Pouring,
            _ => ProductionPouringOrderStep.Quality,
        };
        entity = await _repository.UpdateAsync(entity);
        await InsertCheckRecordAsync(entity.Id, entity.QualityState, ProductionPouringOrderStep.Security);
        return await MapToGetOutputDtoAsync(entity);
    }


    /// <summary>
    /// Appends one history row per call with a new id, the current tenant, the acting user and the
    /// local time. Rows are never updated here, so repeated calls build a full trail. Callers pass
    /// the state just applied and the next workflow step. CurrentUser.Id.Value needs an
    /// authenticated user.
    /// </summary>
    protected virtual async Task InsertCheckRecordAsync(Guid id, ProductionPouringOrderCheckState state, ProductionPouringOrderStep step)
    {
        await _checkRecordRepository.InsertAsync(new ProductionPouringOrderCheckRecord(
            GuidGenerator.Create(), 
            CurrentTenant.Id, 
            id, 
            CurrentUser.Id.Value,
            DateTime.Now,
            state,
            step));
    }
    /// <summary>
    /// Returns every check record of one pouring record, mapped to DTOs, in the order the
    /// repository yields them.
    /// </summary>
    public virtual async Task<ListResultDto<ProductionPouringOrderCheckRecordDto>> GetCheckRecordListAsync(Guid id)
    {
        var res = await _checkRecordRepository.GetListAsync(_ => _.RecordId == id);
        return new ListResultDto<ProductionPouringOrderCheckRecordDto>(ObjectMapper.Map<List<ProductionPouringOrderCheckRecord>, List<ProductionPouringOrderCheckRecordDto>>(res));
    }
}
