using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Rebounds.Dtos;

namespace Zalvotia.Ics.Production.Rebounds;

/// <summary>
/// Receives the records uploaded by rebound hammers.
/// </summary>
public interface IProductionReboundDataAppService : IApplicationService
{
    Task<ProductionReboundRecordDto> CreateAsync(CreateUpdateProductionReboundRecordDto input);
}
