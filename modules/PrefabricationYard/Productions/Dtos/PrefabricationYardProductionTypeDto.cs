/*
 * The id, code and name of a production type, as returned to callers.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.PrefabricationYard.Productions.Dtos;

public class PrefabricationYardProductionTypeDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }
}
