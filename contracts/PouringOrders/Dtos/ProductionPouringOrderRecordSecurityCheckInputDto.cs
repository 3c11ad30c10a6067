/*
 * Input for the security check of a pouring order: its state and time, on-site and slump readings
 * each with a state, an optional remark and the recipe.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.PouringOrders.Dtos;

public class ProductionPouringOrderRecordSecurityCheckInputDto
{
    public ProductionPouringOrderCheckState State { get; set; }

    public DateTime Time { get; set; }

    public string Onsite { get; set; }

    public ProductionPouringOrderCheckState OnsiteState { get; set; }

    public string Slump { get; set; }

    public ProductionPouringOrderCheckState SlumpState { get; set; }

    public string? Remark { get; set; }

    /// <summary>
    /// A name, whereas the record itself also keeps SecurityUserId.
    /// </summary>
    public string SecurityUserName { get; set; }

    public string Recipe { get; set; }
}
