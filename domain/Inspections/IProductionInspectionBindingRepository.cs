/*
 * Repository of ProductionInspectionBinding entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Inspections;

public interface IProductionInspectionBindingRepository : IRepository<ProductionInspectionBinding, Guid>
{
}
