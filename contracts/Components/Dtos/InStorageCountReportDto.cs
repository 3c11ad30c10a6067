namespace Zalvotia.Ics.Production.Components.Dtos;

/// <summary>
/// Number of stored components of one type or one area.
/// </summary>
public class InStorageCountReportDto
{
    public string Type { get; set; }

    public string TypeName { get; set; }

    public int Count { get; set; }
}
