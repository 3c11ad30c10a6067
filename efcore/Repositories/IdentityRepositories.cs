/*
 * Serves IIdentityUserRepository from ProductionDbContext, so Identity users are stored through
 * the same context as production data.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;

namespace Zalvotia.Ics.Production.EntityFrameworkCore.Repositories;

public class EfCoreIdentityUserRepository(IDbContextProvider<ProductionDbContext> dbContextProvider)
    : EfCoreRepository<ProductionDbContext, IdentityUser, Guid>(dbContextProvider), IIdentityUserRepository, ITransientDependency;
