/*
 * Makes AutoMapper the object mapper for the yard module's services and loads every profile in its
 * assembly.
 */
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.PrefabricationYard;

[DependsOn(typeof(AbpDddApplicationModule))]
[DependsOn(typeof(AbpAutoMapperModule))]
public class PrefabricationYardApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<PrefabricationYardApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate set, a map that leaves a DTO member unmapped fails at startup rather
            // than on first use.
            options.AddMaps<PrefabricationYardApplicationModule>(validate: true);
        });
    }
}
