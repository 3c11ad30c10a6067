/*
 * EF Core repositories for production components and their type info. Both get the current
 * ProductionDbContext from the injected provider and are registered as transient, so each
 * injection gets a new instance.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Components;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionComponentRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionComponent, Guid>(dbContextProvider), IProductionComponentRepository, ITransientDependency;

public class EfCoreProductionComponentTypeInfoRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionComponentTypeInfo, Guid>(dbContextProvider), IProductionComponentTypeInfoRepository, ITransientDependency;
