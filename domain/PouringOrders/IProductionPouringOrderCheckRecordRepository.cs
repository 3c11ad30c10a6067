/*
 * Repository of ProductionPouringOrderCheckRecord entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.PouringOrders;

public interface IProductionPouringOrderCheckRecordRepository : IRepository<ProductionPouringOrderCheckRecord, Guid>
{
}
