using System.Security.Claims;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Security.Claims;
using Volo.Abp.Uow;
using Zalvotia.Ics.Production.Host;

namespace Zalvotia.Ics.Production;

/// <summary>
/// The application built from the same modules as the host, on its own in-memory SQLite database, with the
/// admin user signed in; each call runs in its own unit of work.
/// </summary>
public abstract class ProductionTestBase : IAsyncLifetime
{
    private readonly string _connectionString = $"Data Source=file:{Guid.NewGuid():N}?mode=memory&cache=shared";
    private SqliteConnection _keepAlive = default!;
    private ClaimsPrincipal _admin = default!;

    protected IAbpApplicationWithInternalServiceProvider Application { get; private set; } = default!;
    protected IConfigurationRoot Configuration { get; } = new ConfigurationBuilder().AddInMemoryCollection().Build();

    public async Task InitializeAsync()
    {
        _keepAlive = new SqliteConnection(_connectionString);
        _keepAlive.Open();
        Configuration["ConnectionStrings:Default"] = _connectionString;
        Configuration["Abp:Telemetry:IsEnabled"] = "false";
        Application = await AbpApplicationFactory.CreateAsync<ProductionHostModule>(options =>
        {
            options.Services.ReplaceConfiguration(Configuration);
            ConfigureServices(options.Services);
        });
        await Application.InitializeAsync();
        await ProductionHostModule.CreateSchemaAsync(Application.ServiceProvider);
        _admin = await ProductionHostModule.SeedAdminAsync(Application.ServiceProvider);
    }

    public async Task DisposeAsync()
    {
        await Application.ShutdownAsync();
        Application.Dispose();
        _keepAlive.Dispose();
    }

    /// <summary>Adds test services (e.g. a recording event handler) before the modules configure theirs.</summary>
    protected virtual void ConfigureServices(IServiceCollection services)
    {
    }

    protected Guid AdminId => Guid.Parse(_admin.FindFirst(AbpClaimTypes.UserId)!.Value);

    /// <summary>Runs the action as the admin user (or anonymously) in a unit of work of its own, and completes it.</summary>
    protected async Task<T> WithUnitOfWorkAsync<T>(Func<IServiceProvider, Task<T>> action, bool anonymous = false)
    {
        using var signIn = Application.ServiceProvider.GetRequiredService<ICurrentPrincipalAccessor>().Change(anonymous ? new ClaimsPrincipal() : _admin);
        using var uow = Application.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin();
        var result = await action(uow.ServiceProvider);
        await uow.CompleteAsync();
        return result;
    }

    protected Task WithUnitOfWorkAsync(Func<IServiceProvider, Task> action, bool anonymous = false)
        => WithUnitOfWorkAsync<bool>(async sp => { await action(sp); return true; }, anonymous);

    /// <summary>Inserts a row through its repository in a unit of work of its own.</summary>
    protected Task<T> SeedAsync<T>(T entity) where T : class, IEntity<Guid>
        => WithUnitOfWorkAsync(sp => sp.GetRequiredService<IRepository<T, Guid>>().InsertAsync(entity));

    /// <summary>Calls one member of a service in a unit of work of its own.</summary>
    protected Task<T> CallAsync<TService, T>(Func<TService, Task<T>> call) where TService : notnull
        => WithUnitOfWorkAsync(sp => call(sp.GetRequiredService<TService>()));

    protected Task CallAsync<TService>(Func<TService, Task> call) where TService : notnull
        => WithUnitOfWorkAsync(sp => call(sp.GetRequiredService<TService>()));

    protected Task AnonymousRefusedAsync<TService>(Func<TService, Task> call) where TService : notnull =>
        Assert.ThrowsAsync<AbpAuthorizationException>(() => WithUnitOfWorkAsync(sp => call(sp.GetRequiredService<TService>()), anonymous: true));
}
