/*
 * Repository contract for pedestal groups; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

public interface IPrefabricationYardPedestalGroupRepository : IRepository<PrefabricationYardPedestalGroup, Guid>
{
}
