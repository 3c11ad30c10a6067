using System.Security.Claims;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Claims;
using Volo.Abp.Uow;
using Zalvotia.Ics.MessageCenter;
using Zalvotia.Ics.Production.EntityFrameworkCore;

namespace Zalvotia.Ics.Production.Host;

[DependsOn(
    typeof(ProductionApplicationModule),
    typeof(ProductionEntityFrameworkCoreModule),
    typeof(MessageCenterApplicationModule)
)]
public class ProductionHostModule : AbpModule
{
    public const string AdminUserName = "admin";

    /// <summary>Creates the SQLite schema of the connection string "Default" when the database is new.</summary>
    public static async Task CreateSchemaAsync(IServiceProvider serviceProvider)
    {
        using var scope = serviceProvider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<ProductionDbContext>().Database.EnsureCreatedAsync();
    }

    /// <summary>
    /// Stands in for the Identity module's seeder and sign-in: adds the admin user when absent and returns
    /// its principal, for <see cref="ICurrentPrincipalAccessor.Change"/>.
    /// </summary>
    public static async Task<ClaimsPrincipal> SeedAdminAsync(IServiceProvider serviceProvider)
    {
        IdentityUser admin;
        using (var uow = serviceProvider.GetRequiredService<IUnitOfWorkManager>().Begin())
        {
            var users = serviceProvider.GetRequiredService<IIdentityUserRepository>();
            admin = await users.FirstOrDefaultAsync(u => u.UserName == AdminUserName)
                    ?? await users.InsertAsync(new IdentityUser(Guid.NewGuid(), AdminUserName, "Administrator"));
            await uow.CompleteAsync();
        }
        var identity = new ClaimsIdentity(new[]
        {
            new Claim(AbpClaimTypes.UserId, admin.Id.ToString()),
            new Claim(AbpClaimTypes.UserName, admin.UserName),
            new Claim(AbpClaimTypes.Name, admin.Name ?? admin.UserName)
        }, "Host");
        return new ClaimsPrincipal(identity);
    }
}
