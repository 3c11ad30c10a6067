/*
 * Component service with the standard ABP create, get, list, update and delete operations over
 * component DTOs. It adds batch insert-or-update, plan and storage steps that take plain
 * parameters, spray curing steps, and report and lookup queries.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.PrefabricationYard.Productions.Dtos;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionComponentAppService :
    ICrudAppService<ProductionComponentDto, Guid, ProductionComponentGetListInput, CreateProductionComponentDto, UpdateProductionComponentDto>
{
    /// <summary>
    /// Inserts the components not stored yet and updates the others (matched by project, unit, part and number).
    /// </summary>
    Task CreateListAsync(List<CreateProductionComponentDto> input);

    Task<IEnumerable<PrefabricationYardProductionTypeDto>> GetComponentTypeListAsync();

    /// <summary>
    /// This takes the members of SubmitPlanInputDto as separate parameters, and its matching delete
    /// takes many ids.
    /// </summary>
    Task SubmitPlanAsync(Guid id, DateTime time, string remark, Guid? pedestalId);

    Task DeletePlanAsync(Guid[] ids);

    /// <summary>
    /// The monthly plan is submitted and removed one component at a time, unlike the day plan.
    /// </summary>
    Task SubmitMonthlyPlanAsync(Guid id, DateTime time);

    Task DeleteMonthlyPlanAsync(Guid id);

    /// <summary>
    /// The in-storage submit here takes only a pedestal, with no storage id or position as
    /// ProductionInStorageSubmitDto has.
    /// </summary>
    Task SubmitInStorageAsync(Guid id, DateTime time, string remark, Guid? pedestalId);

    Task DeleteInStorageAsync(Guid[] ids);

    Task SubmitOutStorageAsync(Guid id, DateTime time, string remark);

    Task DeleteOutStorageAsync(Guid[] ids);

    Task SubmitSprayCuringStartAsync(Guid id, DateTime time);

    Task SubmitSprayCuringEndAsync(Guid id, DateTime time);

    /// <summary>
    /// Each report takes an optional type string that defaults to null.
    /// </summary>
    Task<ProductionComponentAllCountReportDto> GetCountReportListAsync(string type = null);

    Task<ListResultDto<ProductionComponentTimeCountReportDto>> GetPlanReportListAsync(string type = null);

    Task<ListResultDto<ProductionComponentTimeCountReportDto>> GetInStorageReportListAsync(string type = null);

    Task<ListResultDto<InStorageCountReportDto>> GetInStorageCountReportAsync();

    Task<ListResultDto<InStorageCountReportDto>> GetPedestalStateListAsync();

    Task<PagedResultDto<ProductionComponentBeamOrderDto>> GetBeamOrderListAsync(ProductionComponentGetListInput input);

    Task<ListResultDto<string>> GetAllStraddleTypeListAsync(GetAllStraddleTypeListInputDto input);

    Task<ListResultDto<string>> GetAllBeamOrderListAsync(GetAllBeamOrderListInputDto input);
}
