/*
 * Repository for components; it adds nothing to ABP's generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionComponentRepository : IRepository<ProductionComponent, Guid>
{
}
