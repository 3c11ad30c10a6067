/*
 * Filter for listing the straddle types within one part project.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class GetAllStraddleTypeListInputDto
{
    public Guid PartProjectId { get; set; }
}
