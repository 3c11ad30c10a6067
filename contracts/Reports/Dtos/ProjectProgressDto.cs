/*
 * Progress of one project: the total count, the stored and pouring-end counts, and a percentage.
 */
namespace Zalvotia.Ics.Production.Reports.Dtos;

public class ProjectProgressDto
{
    public Guid ProjectId { get; set; }

    public string ProjectName { get; set; }

    public int Count { get; set; }

    public int InStorageCount { get; set; }

    public int PouringEndCount { get; set; }

    /// <summary>
    /// Percentage, two decimals.
    /// </summary>
    public double Progress { get; set; }
}
