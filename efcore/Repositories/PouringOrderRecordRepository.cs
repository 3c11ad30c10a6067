using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.PouringOrders;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionPouringOrderRecordRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionPouringOrderRecord, Guid>(dbContextProvider), IProductionPouringOrderRecordRepository, ITransientDependency
{
    /// <summary>
    /// The next pouring-order code of today, "JZL-yyyyMMdd-N", N one past the codes of today so far
    /// (the form the ledger import writes).
    /// </summary>
    public async Task<string> GetNewCodeAsync()
    {
        var prefix = $"JZL-{DateTime.Now:yyyyMMdd}-";
        var codes = await (await GetQueryableAsync()).IgnoreQueryFilters()
            .Where(x => x.Code.StartsWith(prefix)).Select(x => x.Code).ToListAsync();
        var last = codes.Select(c => int.TryParse(c.Substring(prefix.Length), out var n) ? n : 0).DefaultIfEmpty(0).Max();
        return prefix + (last + 1);
    }
}
