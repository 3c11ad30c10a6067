using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.ProjectManagement.Projects;

/// <summary>
/// A construction project; components, orders and reports refer to it by id.
/// </summary>
public class ProjectInfo : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    /// <summary>
    /// Short name, matched like <see cref="Name"/> against ledger sheet names.
    /// </summary>
    public string ShortName { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// The subsystem the project belongs to, e.g. "Production".
    /// </summary>
    public string SysNo { get; set; }

    public DateTime? StartTime { get; set; }

    public ProjectInfo()
    {
    }
}
