/*
 * Gives the component tests their fixtures: components and pedestals seeded with default fields,
 * changes and reads that each run in a unit of work of their own, and refused calls turned into
 * the message they fail with. One PublishedEvents list goes into the container as a singleton, so
 * every RecordingEventHandler resolved there appends to the same list the test reads through
 * Published after a call.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Zalvotia.Ics.MessageCenter.Records.Etos;
using Zalvotia.Ics.Production.Components.Etos;
using Zalvotia.Ics.PrefabricationYard.Pedestals;

namespace Zalvotia.Ics.Production.Components;

/// <summary>Seeding and reading rows back for the component tests; records the events the jobs publish.</summary>
public abstract class ComponentTestBase : ProductionTestBase
{
    /// <summary>
    /// A fresh id per test-class instance, and xUnit makes one instance per test. A test that seeds
    /// its own project assigns it before seeding components, because SeedComponentAsync copies the
    /// value at that moment.
    /// </summary>
    protected Guid ProjectId { get; set; } = Guid.NewGuid();
    protected PublishedEvents Published { get; } = new();

    protected override void ConfigureServices(IServiceCollection services) => services.AddSingleton(Published).AddTransient<RecordingEventHandler>();

    protected Task<ProductionComponent> SeedComponentAsync(string no, Action<ProductionComponent>? set = null)
    {
        // BeamOrder is the part of the number before the first '#', so "B10#2" gives "B10" and a
        // number with no '#' keeps all of it. The set callback runs after these defaults and may
        // override any of them.
        var c = new ProductionComponent(Guid.NewGuid()) { ProjectId = ProjectId, No = no, BeamOrder = no.Split('#')[0], StraddleType = "S1", Type = "" };
        set?.Invoke(c);
        return SeedAsync(c);
    }

    protected Task<PrefabricationYardPedestal> SeedPedestalAsync(string name, Action<PrefabricationYardPedestal>? set = null)
    {
        var p = new PrefabricationYardPedestal { Name = name, Name2 = name + "-top" };
        set?.Invoke(p);
        return SeedAsync(p);
    }

    /// <summary>Changes components in a unit of work of its own (their entity events run on completion).</summary>
    protected Task ChangeAsync(Action<ProductionComponent> change, params Guid[] ids) => WithUnitOfWorkAsync(async sp =>
    {
        // The change runs once per id, in the order given. Each entity is loaded by GetAsync,
        // which throws EntityNotFoundException for an unknown id, as the delete test relies on.
        foreach (var id in ids) change(await sp.GetRequiredService<IProductionComponentRepository>().GetAsync(id));
    });

    protected Task<T> FindAsync<T>(Guid id) where T : class, IEntity<Guid> =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IRepository<T, Guid>>().GetAsync(id));

    protected Task<ProductionComponent> ComponentAsync(Guid id) => FindAsync<ProductionComponent>(id);
    protected Task<PrefabricationYardPedestal> PedestalAsync(Guid id) => FindAsync<PrefabricationYardPedestal>(id);

    /// <summary>The message of the UserFriendlyException the call is refused with.</summary>
    protected async Task<string> RefusedAsync<TService>(Func<TService, Task> call) where TService : notnull => await RefusedAsync(() => CallAsync(call));
    /// <summary>
    /// Assert.ThrowsAsync matches the exact type. A call that succeeds, or that fails with a
    /// subclass of UserFriendlyException, fails the test instead of giving a message.
    /// </summary>
    protected async Task<string> RefusedAsync(Func<Task> call) => (await Assert.ThrowsAsync<UserFriendlyException>(call)).Message;
}

public class PublishedEvents : List<object>;

public class RecordingEventHandler(PublishedEvents published)
    : ILocalEventHandler<ProductionComponentInStorageEto>, IDistributedEventHandler<MessageCenterWxRecordEto>
{
    /// <summary>
    /// Both handlers only append the event and complete at once, so Published keeps events in the
    /// order they were handled.
    /// </summary>
    public Task HandleEventAsync(ProductionComponentInStorageEto e) { published.Add(e); return Task.CompletedTask; }
    public Task HandleEventAsync(MessageCenterWxRecordEto e) { published.Add(e); return Task.CompletedTask; }
}
