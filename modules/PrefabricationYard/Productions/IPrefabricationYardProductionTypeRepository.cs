/*
 * Repository contract for production types; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.PrefabricationYard.Productions;

public interface IPrefabricationYardProductionTypeRepository : IRepository<PrefabricationYardProductionType, Guid>
{
}
