/*
 * EF Core repository for production inspection bindings, backed by ProductionDbContext and
 * registered as a transient service.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Inspections;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionInspectionBindingRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionInspectionBinding, Guid>(dbContextProvider), IProductionInspectionBindingRepository, ITransientDependency;
