/*
 * Request for the project count list, optionally limited to one project.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProjectCountListRequestDto
{
    public Guid? ProjectId { get; set; }
}
