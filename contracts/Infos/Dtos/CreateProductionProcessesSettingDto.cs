/*
 * Creates a process setting from a production step and an optional message group.
 */
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Infos.Dtos;

public class CreateProductionProcessesSettingDto
{
    public ProductionComponentCurrentState Processes { get; set; }

    public Guid? MessageGroupId { get; set; }
}
