/*
 * CRUD service for production process settings on ABP's CrudAppService, with a permission check
 * per operation. Listing fills an empty table with one default setting per production step, then
 * queries again. Each listed page has its message group names filled in from the message center's
 * group service.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Infos;

/// <summary>
/// The repository goes to the base class, which does the queries and writes, and is also kept in a
/// field.
/// </summary>
public class ProductionProcessesSettingAppService(IProductionProcessesSettingRepository repository, Zalvotia.Ics.MessageCenter.Users.IMessageCenterGroupAppService messageCenterGroupService)
    : CrudAppService<ProductionProcessesSetting, Dtos.ProductionProcessesSettingDto, Guid, Dtos.ProductionProcessesSettingGetListInput, Dtos.CreateProductionProcessesSettingDto, Dtos.UpdateProductionProcessesSettingDto>
        (repository), IProductionProcessesSettingAppService
{
    private readonly IProductionProcessesSettingRepository _repository = repository;
    private readonly Zalvotia.Ics.MessageCenter.Users.IMessageCenterGroupAppService _messageCenterGroupService = messageCenterGroupService;
    /// <summary>
    /// Get and GetList share one read policy, while Create, Update and Delete each need their own
    /// child policy, checked by the base class before the operation runs.
    /// </summary>
    protected override string GetPolicyName { get; set; } = "Production.ProductionProcessesSetting";
    protected override string GetListPolicyName { get; set; } = "Production.ProductionProcessesSetting";
    protected override string CreatePolicyName { get; set; } = "Production.ProductionProcessesSetting.Create";
    protected override string UpdatePolicyName { get; set; } = "Production.ProductionProcessesSetting.Update";
    protected override string DeletePolicyName { get; set; } = "Production.ProductionProcessesSetting.Delete";

    /// <summary>
    /// Returns the base query unchanged, so no field of the list input narrows the results; any
    /// filtering would be added here.
    /// </summary>
    protected override async Task<IQueryable<ProductionProcessesSetting>> CreateFilteredQueryAsync(Dtos.ProductionProcessesSettingGetListInput input)
    {
        return await base.CreateFilteredQueryAsync(input);
    }

    public async override Task<PagedResultDto<Dtos.ProductionProcessesSettingDto>> GetListAsync(Dtos.ProductionProcessesSettingGetListInput input)
    {
        // The base call counts, sorts and pages, then passes the page's entities to
        // MapToGetListOutputDtosAsync.
        var results = await base.GetListAsync(input);
        // TotalCount counts all matching rows, not just this page, so seeding runs only when the
        // query finds nothing at all.
        if (results.TotalCount == 0)
        {

            // Seeds one default setting per listed production step, only when no setting exists
            // yet. Each CreateAsync checks the Create policy, so a caller with list
            // rights but no create right fails here.
            List<Enums.ProductionComponentCurrentState> values =
                [
                    Enums.ProductionComponentCurrentState.Loaded,
                    Enums.ProductionComponentCurrentState.Unloaded,
                    Enums.ProductionComponentCurrentState.InRebar,
                    Enums.ProductionComponentCurrentState.InRebarCompleted,
                    Enums.ProductionComponentCurrentState.Vibrating,
                    Enums.ProductionComponentCurrentState.VibratorMove,
                    Enums.ProductionComponentCurrentState.VibratorStop,
                    Enums.ProductionComponentCurrentState.Scalping,
                    Enums.ProductionComponentCurrentState.Demolding,
                    Enums.ProductionComponentCurrentState.Stored,
                    Enums.ProductionComponentCurrentState.Unstored
                ];
            foreach (var item in values)
            {
                var settings = new Dtos.CreateProductionProcessesSettingDto()
                {
                    Processes = item,
                };
                await CreateAsync(settings);
            }

            // Queries again so the caller gets the seeded rows; with eleven defaults the
            // TotalCount becomes 11.
            results = await base.GetListAsync(input);
        }
        return results;
    }

    protected override async Task<List<Dtos.ProductionProcessesSettingDto>> MapToGetListOutputDtosAsync(List<ProductionProcessesSetting> entities)
    {
        // Returns early so an empty page makes no call to the group service.
        if (entities.Count == 0)
        {
            return [];
        }

        var dtos = ObjectMapper.Map<List<ProductionProcessesSetting>, List<Dtos.ProductionProcessesSettingDto>>(entities);

        // Fetches only the first 100 groups, so a DTO whose group lies beyond them keeps its
        // mapped MessageGroupName.
        var groups = (await _messageCenterGroupService.GetListAsync(new PagedAndSortedResultRequestDto() { MaxResultCount = 100 })).Items;

        foreach (var dto in dtos)
        {
            var group = groups.FirstOrDefault(c => c.Id == dto.MessageGroupId);
            // When no group matches, the name is left as the mapper set it.
            if (group != null)
            {
                dto.MessageGroupName = group.Name;
            }
        }

        return dtos;
    }
}
