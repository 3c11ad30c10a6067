/*
 * Paged and sorted list query for component types, with nullable project, beam order and straddle
 * type members.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionComponentTypeInfoGetListInput : PagedAndSortedResultRequestDto
{
    public Guid? ProjectId { get; set; }

    public Guid? UnitProjectId { get; set; }

    public Guid? PartProjectId { get; set; }

    public string? BeamOrder { get; set; }

    public string? StraddleType { get; set; }
}
