/*
 * An image of an uploaded steel bar record: its index and address.
 */
namespace Zalvotia.Ics.Production.SteelBars.Dtos;

public class CreateUpdateProductionSteelBarRecordImageDto
{
    public int Index { get; set; }

    public string Url { get; set; }
}
