using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Infos.Dtos;

public class ProductionAreaTypeGetListInput : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// Part of the name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Part of the code.
    /// </summary>
    public string? Code { get; set; }

    public string? Color { get; set; }

    public string? ImgUrl { get; set; }

    public string? Remark { get; set; }
}
