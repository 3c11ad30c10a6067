using Volo.Abp.Settings;

namespace Zalvotia.Ics.Production.Settings;

public class ProductionSettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        context.Add(
            // Component fields shown in lists: "Name,Field[,RenderField]" entries joined by '|'.
            new SettingDefinition("Production.ComponentFields",
                "No.,No|Beam order,BeamOrder|Straddle type,StraddleType|Length,Length"),
            // "1": a new pouring order proposes the component number as its construction position; "0": empty.
            new SettingDefinition("Production.DefConsPos", "0"),
            // Concrete grade proposed for a new pouring order.
            new SettingDefinition("Production.DefBetLev", "C50"),
            // Mix recipe proposed for a new pouring order.
            new SettingDefinition("Production.DefRecipe", ""),
            // Where a binding inspection's proposed position comes from (InspectionPositionFrom):
            // "0" none, "1" the planned pedestal's name.
            new SettingDefinition("Production.InspectionPositionFrom", "0")
        );
    }
}
