/*
 * Makes AutoMapper this module's object mapper and loads every AutoMapper profile found in the
 * module's assembly.
 */
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.MessageCenter;

[DependsOn(typeof(AbpDddApplicationModule))]
[DependsOn(typeof(AbpAutoMapperModule))]
public class MessageCenterApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<MessageCenterApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate set, each map is checked when the application starts, so a destination
            // member that nothing maps fails startup.
            options.AddMaps<MessageCenterApplicationModule>(validate: true);
        });
    }
}
