/*
 * Application module that depends only on the DDD application module and configures nothing
 * itself.
 */
using Volo.Abp.Application;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.SteamCuring;

[DependsOn(typeof(AbpDddApplicationModule))]
public class SteamCuringApplicationModule : AbpModule
{
}
