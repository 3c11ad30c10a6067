/*
 * EF Core repositories for rebound records, their detail rows and their images, each on
 * ProductionDbContext and registered as transient. Because a record, its details and its images
 * are separate repositories, callers load each set with its own query.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Rebounds;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionReboundRecordRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionReboundRecord, Guid>(dbContextProvider), IProductionReboundRecordRepository, ITransientDependency;

public class EfCoreProductionReboundRecordDetailRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionReboundRecordDetail, Guid>(dbContextProvider), IProductionReboundRecordDetailRepository, ITransientDependency;

public class EfCoreProductionReboundRecordImageRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionReboundRecordImage, Guid>(dbContextProvider), IProductionReboundRecordImageRepository, ITransientDependency;
