/*
 * Day plan input: the component id, time, remark and an optional planned pedestal.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class SubmitPlanInputDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }

    public string Remark { get; set; }

    public Guid? PedestalId { get; set; }
}
