/*
 * EF Core repository for pouring-order check records, using ProductionDbContext and injected as a
 * transient service.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.PouringOrders;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionPouringOrderCheckRecordRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionPouringOrderCheckRecord, Guid>(dbContextProvider), IProductionPouringOrderCheckRecordRepository, ITransientDependency;
