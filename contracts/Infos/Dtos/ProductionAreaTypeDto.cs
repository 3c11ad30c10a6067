/*
 * An area type as listed: its id plus name, code, colour, image URL and remark.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Infos.Dtos;

public class ProductionAreaTypeDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string Code { get; set; }

    public string Color { get; set; }

    public string ImgUrl { get; set; }

    public string Remark { get; set; }
}
