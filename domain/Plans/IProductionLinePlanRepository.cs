/*
 * Repository of ProductionLinePlan entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Plans;

public interface IProductionLinePlanRepository : IRepository<ProductionLinePlan, Guid>
{
}
