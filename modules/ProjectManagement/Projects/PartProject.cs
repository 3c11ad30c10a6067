using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.ProjectManagement.Projects;

/// <summary>
/// A part of a unit project.
/// </summary>
public class PartProject : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    public string SysNo { get; set; }

    public Guid ProjectId { get; set; }

    public Guid UnitProjectId { get; set; }

    public PartProject()
    {
    }
}
