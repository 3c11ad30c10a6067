/*
 * Input for creating or updating a project, copied member by member onto ProjectInfo.
 */
namespace Zalvotia.Ics.ProjectManagement.Projects.Dtos;

public class CreateUpdateProjectInfoDto
{
    public string Name { get; set; }

    public string ShortName { get; set; }

    public string Description { get; set; }

    public string SysNo { get; set; }

    public DateTime? StartTime { get; set; }
}
