/*
 * Declares the production application module. Its DependsOn attributes make ABP load the domain,
 * contracts, identity, project management, prefabrication yard and steam curing modules before
 * this one. ConfigureServices registers an AutoMapper object mapper for this module's context and
 * adds the profiles from its assembly.
 */
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.ProjectManagement;
using Zalvotia.Ics.PrefabricationYard;
using Zalvotia.Ics.SteamCuring;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

using Volo.Abp.Identity;

namespace Zalvotia.Ics.Production;

[DependsOn(
    typeof(ProductionDomainModule),
    typeof(ProductionApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule)
)]
[DependsOn(typeof(AbpIdentityDomainModule))]
[DependsOn(typeof(ProjectManagementApplicationModule))]
[DependsOn(typeof(PrefabricationYardApplicationModule))]
[DependsOn(typeof(SteamCuringApplicationModule))]
public class ProductionApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registers a mapper keyed to this module type, which is the context the services select
        // through ObjectMapperContext.
        context.Services.AddAutoMapperObjectMapper<ProductionApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate set to true, AutoMapper checks each profile's mappings at startup, so
            // an unmapped destination member fails on load instead of on the first Map call.
            options.AddMaps<ProductionApplicationModule>(validate: true);
        });
    }
}
