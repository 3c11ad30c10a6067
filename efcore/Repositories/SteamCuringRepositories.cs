/*
 * EF Core repositories for steam curing clients and steam curing records, backed by
 * ProductionDbContext and injected as new transient instances.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.SteamCuring.Clients;
using Zalvotia.Ics.SteamCuring.Records;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

/// <summary>
/// Clients hold the id and name of the component they are curing, so clearing or setting them is an
/// update through this repository.
/// </summary>
public class EfCoreSteamCuringClientRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, SteamCuringClient, Guid>(dbContextProvider), ISteamCuringClientRepository, ITransientDependency;

public class EfCoreSteamCuringRecordRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, SteamCuringRecord, Guid>(dbContextProvider), ISteamCuringRecordRepository, ITransientDependency;
