/*
 * Editable component type members; the create input extends them with the project ids.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class UpdateProductionComponentTypeInfoDto
{
    public string BeamOrder { get; set; }

    public string StraddleType { get; set; }

    public string Remark { get; set; }
}
