/*
 * Repository for component type info; it adds nothing to ABP's generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Components;

public interface IProductionComponentTypeInfoRepository : IRepository<ProductionComponentTypeInfo, Guid>
{
}
