/*
 * Repository contract for pedestals; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

public interface IPrefabricationYardPedestalRepository : IRepository<PrefabricationYardPedestal, Guid>
{
}
