/*
 * EF Core repositories for steel bar records, their detail rows and their images, each on
 * ProductionDbContext and registered as transient. A record, its details and its images are loaded
 * through separate repositories rather than as one aggregate.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.SteelBars;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionSteelBarRecordRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionSteelBarRecord, Guid>(dbContextProvider), IProductionSteelBarRecordRepository, ITransientDependency;

public class EfCoreProductionSteelBarRecordDetailRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionSteelBarRecordDetail, Guid>(dbContextProvider), IProductionSteelBarRecordDetailRepository, ITransientDependency;

public class EfCoreProductionSteelBarRecordImageRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionSteelBarRecordImage, Guid>(dbContextProvider), IProductionSteelBarRecordImageRepository, ITransientDependency;
