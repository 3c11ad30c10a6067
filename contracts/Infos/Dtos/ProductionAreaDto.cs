using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Infos.Dtos;

/// <summary>
/// An area with the name, code, colour and image of its area type.
/// </summary>
public class ProductionAreaDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public Guid AreaTypeId { get; set; }

    public string AreaTypeName { get; set; }

    public string AreaTypeCode { get; set; }

    public string Color { get; set; }

    public string ImgUrl { get; set; }
}
