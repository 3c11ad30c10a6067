/*
 * Repository contract for pedestal areas; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

public interface IPrefabricationYardPedestalAreaRepository : IRepository<PrefabricationYardPedestalArea, Guid>
{
}
