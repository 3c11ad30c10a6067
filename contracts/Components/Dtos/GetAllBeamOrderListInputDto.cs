/*
 * Filter for listing the beam orders of one part project and straddle type.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class GetAllBeamOrderListInputDto
{
    public Guid PartProjectId { get; set; }

    public string StraddleType { get; set; }
}
