/*
 * Domain module that depends on ABP's DDD, localization and settings modules and registers the
 * Production texts.
 */
using Volo.Abp.Domain;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.Settings;
using Zalvotia.Ics.Production.Localization;

namespace Zalvotia.Ics.Production;

[DependsOn(
    typeof(AbpDddDomainModule),
    typeof(AbpLocalizationModule),
    typeof(AbpSettingsModule)
)]
public class ProductionDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            // English is the default culture; texts load from JSON files under the virtual path
            // /Localization/Production.
            options.Resources
                .Add<ProductionResource>("en")
                .AddVirtualJson("/Localization/Production");
        });
    }
}
