/*
 * EF Core repositories for the prefabrication yard's pedestals, pedestal groups, pedestal areas,
 * production types and storages. All of them map onto ProductionDbContext rather than a context of
 * their own, so yard data and production data are read and written in one context within a unit of
 * work.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Storages;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

/// <summary>
/// Serves pedestals, the rows that record which component or line plan holds each slot.
/// </summary>
public class EfCorePrefabricationYardPedestalRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PrefabricationYardPedestal, Guid>(dbContextProvider), IPrefabricationYardPedestalRepository, ITransientDependency;

/// <summary>
/// Serves pedestal groups, which pedestals point to through GroupId.
/// </summary>
public class EfCorePrefabricationYardPedestalGroupRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PrefabricationYardPedestalGroup, Guid>(dbContextProvider), IPrefabricationYardPedestalGroupRepository, ITransientDependency;

/// <summary>
/// Serves pedestal areas, which groups point to through AreaId.
/// </summary>
public class EfCorePrefabricationYardPedestalAreaRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PrefabricationYardPedestalArea, Guid>(dbContextProvider), IPrefabricationYardPedestalAreaRepository, ITransientDependency;

/// <summary>
/// Serves production types, which pedestals point to through ProductionTypeId.
/// </summary>
public class EfCorePrefabricationYardProductionTypeRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PrefabricationYardProductionType, Guid>(dbContextProvider), IPrefabricationYardProductionTypeRepository, ITransientDependency;

public class EfCorePrefabricationYardStorageRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PrefabricationYardStorage, Guid>(dbContextProvider), IPrefabricationYardStorageRepository, ITransientDependency;
