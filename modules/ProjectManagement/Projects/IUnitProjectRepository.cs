/*
 * Repository contract for unit projects; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.ProjectManagement.Projects;

public interface IUnitProjectRepository : IRepository<UnitProject, Guid>
{
}
