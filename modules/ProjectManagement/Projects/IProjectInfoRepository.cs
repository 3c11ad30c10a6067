/*
 * Repository contract for project infos; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.ProjectManagement.Projects;

public interface IProjectInfoRepository : IRepository<ProjectInfo, Guid>
{
}
