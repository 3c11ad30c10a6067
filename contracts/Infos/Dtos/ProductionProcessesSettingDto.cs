using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Infos.Dtos;

/// <summary>
/// The message group told when a component reaches a production step.
/// </summary>
public class ProductionProcessesSettingDto : EntityDto<Guid>
{
    public ProductionComponentCurrentState Processes { get; set; }

    public Guid? MessageGroupId { get; set; }

    public string MessageGroupName { get; set; }
}
