/*
 * Update input for a process setting: only its message group can change.
 */
namespace Zalvotia.Ics.Production.Infos.Dtos;

public class UpdateProductionProcessesSettingDto
{
    public Guid? MessageGroupId { get; set; }
}
