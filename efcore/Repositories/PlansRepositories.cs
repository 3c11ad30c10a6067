/*
 * EF Core repository for production line plans on ProductionDbContext, registered as transient.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Plans;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionLinePlanRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionLinePlan, Guid>(dbContextProvider), IProductionLinePlanRepository, ITransientDependency;
