using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Security.Claims;
using Volo.Abp.Uow;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Host;

// Builds the application from the module classes, creates the schema, signs in as admin and runs one
// job through the application services, each call in its own unit of work (as each request would be):
// a component is created, its binding started and ended, and it is read back from the database.
using var application = await AbpApplicationFactory.CreateAsync<ProductionHostModule>(options =>
{
    options.Configuration.BasePath = AppContext.BaseDirectory;
});
await application.InitializeAsync();
var services = application.ServiceProvider;
await ProductionHostModule.CreateSchemaAsync(services);
using var signIn = services.GetRequiredService<ICurrentPrincipalAccessor>().Change(await ProductionHostModule.SeedAdminAsync(services));

async Task<T> InUnitOfWorkAsync<TService, T>(Func<TService, Task<T>> call) where TService : notnull
{
    using var uow = services.GetRequiredService<IUnitOfWorkManager>().Begin();
    var result = await call(uow.ServiceProvider.GetRequiredService<TService>());
    await uow.CompleteAsync();
    return result;
}

var number = await InUnitOfWorkAsync<IProductionComponentAppService, long>(async components =>
    (await components.GetListAsync(new ProductionComponentGetListInput { BeamOrder = "HOST", MaxResultCount = 1 })).TotalCount + 1);
var created = await InUnitOfWorkAsync<IProductionComponentAppService, ProductionComponentDto>(components => components.CreateAsync(
    new CreateProductionComponentDto { No = $"HOST#{number}", BeamOrder = "HOST", StraddleType = "", Remark = "", Type = "" }));
var input = new SubmitBindingInputDto { Id = created.Id, Time = DateTime.Now };
await InUnitOfWorkAsync<IProductionBindingAppService, bool>(async binding => { await binding.SubmitBindingStartAsync(input); return true; });
await InUnitOfWorkAsync<IProductionBindingAppService, bool>(async binding => { await binding.SubmitBindingEndAsync(input); return true; });

var component = await InUnitOfWorkAsync<IProductionComponentAppService, ProductionComponentDto>(components => components.GetAsync(created.Id));
Console.WriteLine($"Component {component.No} ({component.NoOrder}): binding started {component.IsBinding}, ended {component.IsBindingEnd}, " +
                  $"by {component.BindingUserName}; state {component.CurrentState}");
await application.ShutdownAsync();
