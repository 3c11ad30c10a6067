using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

/// <summary>
/// A group (row) of pedestals within an area.
/// </summary>
public class PrefabricationYardPedestalGroup : FullAuditedAggregateRoot<Guid>
{
    public Guid AreaId { get; set; }

    public string Name { get; set; }

    public PrefabricationYardPedestalGroup()
    {
    }
}
