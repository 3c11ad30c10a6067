/*
 * Repository of ProductionArea entities by Guid, with ABP's generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Infos;

public interface IProductionAreaRepository : IRepository<ProductionArea, Guid>
{
}
