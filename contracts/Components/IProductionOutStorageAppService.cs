/*
 * Out-of-storage service with no operations beyond the application service marker.
 */
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionOutStorageAppService : IApplicationService
{
}
