/*
 * Pouring input, shared by start and end: the component id and time.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class SubmitPouringInputDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }
}
