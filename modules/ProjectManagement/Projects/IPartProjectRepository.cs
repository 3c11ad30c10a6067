/*
 * Repository contract for part projects; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.ProjectManagement.Projects;

public interface IPartProjectRepository : IRepository<PartProject, Guid>
{
}
