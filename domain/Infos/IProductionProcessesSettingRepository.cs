/*
 * Repository of ProductionProcessesSetting entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Infos;

public interface IProductionProcessesSettingRepository : IRepository<ProductionProcessesSetting, Guid>
{
}
