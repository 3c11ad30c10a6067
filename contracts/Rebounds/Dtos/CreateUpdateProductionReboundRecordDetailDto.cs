namespace Zalvotia.Ics.Production.Rebounds.Dtos;

public class CreateUpdateProductionReboundRecordDetailDto
{
    public int Index { get; set; }

    /// <summary>
    /// The readings; stored joined by ','.
    /// </summary>
    public string[] Values { get; set; }
}
