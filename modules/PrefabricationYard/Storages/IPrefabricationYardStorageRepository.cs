/*
 * Repository contract for yard storages; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PrefabricationYard.Storages;

public interface IPrefabricationYardStorageRepository : IRepository<PrefabricationYardStorage, Guid>
{
}
