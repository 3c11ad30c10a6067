/*
 * An image of an uploaded rebound record: its index and address.
 */
namespace Zalvotia.Ics.Production.Rebounds.Dtos;

public class CreateUpdateProductionReboundRecordImageDto
{
    public int Index { get; set; }

    public string Url { get; set; }
}
