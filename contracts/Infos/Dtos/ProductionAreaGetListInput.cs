using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Infos.Dtos;

public class ProductionAreaGetListInput : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// Part of the name.
    /// </summary>
    public string? Name { get; set; }
}
