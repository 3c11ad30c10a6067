using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.SteelBars.Dtos;

namespace Zalvotia.Ics.Production.SteelBars;

/// <summary>
/// Receives the records uploaded by steel bar scanners.
/// </summary>
public interface IProductionSteelBarDataAppService : IApplicationService
{
    Task<ProductionSteelBarRecordDto> CreateAsync(CreateUpdateProductionSteelBarRecordDto input);
}
