using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.ProjectManagement.Projects;

/// <summary>
/// A unit (sub-project) of a project.
/// </summary>
public class UnitProject : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    public string SysNo { get; set; }

    public UnitProject()
    {
    }
}
