/*
 * Puts one component on the out-of-storage plan with a time and remark.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionOutStoragePlanSubmitDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }

    public string Remark { get; set; }
}
