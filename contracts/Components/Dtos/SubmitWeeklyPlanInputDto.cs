/*
 * Weekly plan input: the component id and its plan time.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class SubmitWeeklyPlanInputDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }
}
