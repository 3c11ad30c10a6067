/*
 * EF Core repositories for production areas, area types and processes settings. Each reads and
 * writes through the shared ProductionDbContext and is resolved as a new transient instance per
 * injection.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Production.Infos;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProductionAreaRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionArea, Guid>(dbContextProvider), IProductionAreaRepository, ITransientDependency;

public class EfCoreProductionAreaTypeRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionAreaType, Guid>(dbContextProvider), IProductionAreaTypeRepository, ITransientDependency;

/// <summary>
/// Adds no members of its own, so callers get only what EfCoreRepository provides for settings
/// rows.
/// </summary>
public class EfCoreProductionProcessesSettingRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProductionProcessesSetting, Guid>(dbContextProvider), IProductionProcessesSettingRepository, ITransientDependency;
