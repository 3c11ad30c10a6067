using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// The component fields configured in the setting Production.ComponentFields.
/// </summary>
public interface IProductionComponentFieldAppService : IApplicationService
{
    Task<ListResultDto<ProductionComponentFieldDto>> GetListAsync();
}
