using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.PouringOrders;

public interface IProductionPouringOrderRecordRepository : IRepository<ProductionPouringOrderRecord, Guid>
{
    /// <summary>
    /// The next pouring order code of today, in the form "JZL-yyyyMMdd-N".
    /// </summary>
    Task<string> GetNewCodeAsync();
}
