// Stands in for the module classes of the ABP packages Volo.Abp.Ddd.Domain and Volo.Abp.Uow.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain
{
    [DependsOn(typeof(AbpEventBusModule))]
    public class AbpDddDomainModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IAsyncQueryableExecuter>(EfCoreAsyncQueryableExecuter.Instance);
        }
    }
}
