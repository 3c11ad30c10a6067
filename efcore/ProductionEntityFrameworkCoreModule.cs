/*
 * Registers ProductionDbContext with ABP's EF Core integration, once the production domain,
 * Identity domain and EF Core modules have been configured.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Production.EntityFrameworkCore;

[DependsOn(
    typeof(ProductionDomainModule),
    typeof(AbpIdentityDomainModule),
    typeof(AbpEntityFrameworkCoreModule)
)]
public class ProductionEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAbpDbContext<ProductionDbContext>(options =>
        {
            // includeAllEntities gives every entity of the context a default generic repository,
            // not only its aggregate roots.
            options.AddDefaultRepositories(includeAllEntities: true);
        });
    }
}
