/*
 * EF Core repositories for production orders and their detail rows. Both work on the same
 * ProductionDbContext, so a unit of work that touches an order and its details shares one context.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Orders;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionOrderRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionOrder, Guid>(dbContextProvider), IProductionOrderRepository, ITransientDependency;

public class EfCoreProductionOrderDetailRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionOrderDetail, Guid>(dbContextProvider), IProductionOrderDetailRepository, ITransientDependency;
