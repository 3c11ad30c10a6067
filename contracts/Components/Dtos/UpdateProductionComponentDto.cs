using Volo.Abp.ObjectExtending;

namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// The members an import or a type change may overwrite on an existing component.
/// </summary>
public class UpdateProductionComponentDto : ExtensibleObject
{
    public string BeamOrder { get; set; }

    public string StraddleType { get; set; }

    public string Pile { get; set; }

    public double Length { get; set; }

    public string YZHP { get; set; }

    public string SJJXZH { get; set; }

    public string Remark { get; set; }
}
