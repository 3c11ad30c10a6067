/*
 * Create and update input for an area type: name, code, colour, image URL and remark.
 */
namespace Zalvotia.Ics.Production.Infos.Dtos;

public class CreateUpdateProductionAreaTypeDto
{
    public string Name { get; set; }

    public string Code { get; set; }

    public string Color { get; set; }

    public string ImgUrl { get; set; }

    public string Remark { get; set; }
}
