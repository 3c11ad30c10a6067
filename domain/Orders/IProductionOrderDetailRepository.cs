/*
 * Repository of ProductionOrderDetail entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Orders;

public interface IProductionOrderDetailRepository : IRepository<ProductionOrderDetail, Guid>
{
}
