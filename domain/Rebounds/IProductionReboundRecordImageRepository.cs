/*
 * Repository of ProductionReboundRecordImage entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Rebounds;

public interface IProductionReboundRecordImageRepository : IRepository<ProductionReboundRecordImage, Guid>
{
}
