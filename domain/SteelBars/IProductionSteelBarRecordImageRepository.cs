/*
 * Repository of ProductionSteelBarRecordImage entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.SteelBars;

public interface IProductionSteelBarRecordImageRepository : IRepository<ProductionSteelBarRecordImage, Guid>
{
}
