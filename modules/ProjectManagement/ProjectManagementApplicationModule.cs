/*
 * Makes AutoMapper the object mapper for project management services and loads every profile in
 * its assembly.
 */
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.ProjectManagement;

[DependsOn(typeof(AbpDddApplicationModule))]
[DependsOn(typeof(AbpAutoMapperModule))]
public class ProjectManagementApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<ProjectManagementApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // Validation checks each map at startup, and the DTO-to-ProjectInfo map passes because
            // it checks only the source members.
            options.AddMaps<ProjectManagementApplicationModule>(validate: true);
        });
    }
}
