using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Inspections.Dtos;

namespace Zalvotia.Ics.Production.Inspections;

public interface IProductionInspectionBindingAppService :
    ICrudAppService<ProductionInspectionBindingDto, Guid, ProductionInspectionBindingGetListInput, CreateProductionInspectionBindingDto, UpdateProductionInspectionBindingDto>
{
    /// <summary>
    /// Binding inspections joined with their components, newest first.
    /// </summary>
    Task<PagedResultDto<ProductionInspectionBindingInfoDto>> GetInfoListAsync(ProductionInspectionBindingGetListInput input);

    /// <summary>
    /// An unsaved inspection proposed for the create form.
    /// </summary>
    Task<ProductionInspectionBindingDto> GetDefaultAsync(Guid componentId);
}
