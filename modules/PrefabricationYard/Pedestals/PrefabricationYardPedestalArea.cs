using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

/// <summary>
/// An area of the yard holding pedestal groups.
/// </summary>
public class PrefabricationYardPedestalArea : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    public int Index { get; set; }

    public PrefabricationYardPedestalArea()
    {
    }
}
