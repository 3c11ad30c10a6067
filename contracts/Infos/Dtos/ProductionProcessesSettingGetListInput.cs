/*
 * Paged and sorted query for process settings, with no filters of its own.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Infos.Dtos;

public class ProductionProcessesSettingGetListInput : PagedAndSortedResultRequestDto
{
}
