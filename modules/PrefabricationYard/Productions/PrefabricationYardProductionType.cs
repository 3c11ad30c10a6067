using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.PrefabricationYard.Productions;

/// <summary>
/// A production (component) type; a pedestal's type code becomes the planned component's Type.
/// </summary>
public class PrefabricationYardProductionType : FullAuditedAggregateRoot<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public PrefabricationYardProductionType()
    {
    }
}
