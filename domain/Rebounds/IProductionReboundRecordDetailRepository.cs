/*
 * Repository of ProductionReboundRecordDetail entities by Guid, with generic operations only.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.Rebounds;

public interface IProductionReboundRecordDetailRepository : IRepository<ProductionReboundRecordDetail, Guid>
{
}
