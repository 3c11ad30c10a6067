using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.PrefabricationYard.Storages;

/// <summary>
/// A storage in the yard that components are put in.
/// </summary>
public class PrefabricationYardStorage : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    public PrefabricationYardStorage()
    {
    }
}
