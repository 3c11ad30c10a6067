using Volo.Abp.Domain.Entities.Auditing;
using Zalvotia.Ics.PrefabricationYard.Enums;

namespace Zalvotia.Ics.PrefabricationYard.Pedestals;

/// <summary>
/// A pedestal (bed) in the yard. It has two slots: the lower one (ComponentId, ComponentCode, Name)
/// and the upper one (ComponentId2, ComponentCode2, Name2), used when components are stacked in storage.
/// </summary>
public class PrefabricationYardPedestal : FullAuditedAggregateRoot<Guid>
{
    public Guid GroupId { get; set; }

    public int Index { get; set; }

    public string Name { get; set; }

    public string Name2 { get; set; }

    public PrefabricationYardPedestalType PedestalType { get; set; }

    public PrefabricationYardPedestalState State { get; set; }

    public Guid? ProductionTypeId { get; set; }

    /// <summary>
    /// The component on the lower slot, or the line plan that holds the pedestal.
    /// </summary>
    public Guid? ComponentId { get; set; }

    public string? ComponentCode { get; set; }

    public Guid? ComponentId2 { get; set; }

    public string? ComponentCode2 { get; set; }

    public string? Remark { get; set; }

    public PrefabricationYardPedestal()
    {
    }
}
