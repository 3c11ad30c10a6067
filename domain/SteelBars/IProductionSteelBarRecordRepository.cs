/*
 * Repository of ProductionSteelBarRecord entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.SteelBars;

public interface IProductionSteelBarRecordRepository : IRepository<ProductionSteelBarRecord, Guid>
{
}
