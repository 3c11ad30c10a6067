/*
 * Repository of ProductionOrder entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Orders;

public interface IProductionOrderRepository : IRepository<ProductionOrder, Guid>
{
}
