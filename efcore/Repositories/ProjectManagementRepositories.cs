/*
 * EF Core repositories for project infos, unit projects and part projects. All are backed by
 * ProductionDbContext, so project records are read through the same context as the production data
 * that refers to them.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreProjectInfoRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, ProjectInfo, Guid>(dbContextProvider), IProjectInfoRepository, ITransientDependency;

public class EfCoreUnitProjectRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, UnitProject, Guid>(dbContextProvider), IUnitProjectRepository, ITransientDependency;

/// <summary>
/// Part projects point to both a project and a unit project by id, and this repository loads them
/// without those rows.
/// </summary>
public class EfCorePartProjectRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, PartProject, Guid>(dbContextProvider), IPartProjectRepository, ITransientDependency;
