/*
 * Tests the step services that move a component through production one call at a time: binding,
 * framework, pouring, spray curing, plans, in storage, out storage request, storage lists and the
 * component field setting. It also tests the local event handler that derives the current state
 * and frees planned beds. Each test seeds rows through the base class. It then checks the refusal
 * message of each out-of-order call, and the flags, user ids, pedestal positions and published
 * events read back afterwards. The short aliases name the service interfaces and the
 * current-component dto.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Zalvotia.Ics.MessageCenter.Records.Etos;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Components.Etos;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Infos;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Storages;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.SteamCuring.Clients;
using Zalvotia.Ics.SteamCuring.Enums;
using Zalvotia.Ics.SteamCuring.Records;
using B = Zalvotia.Ics.Production.Components.IProductionBindingAppService;
using F = Zalvotia.Ics.Production.Components.IProductionFrameworkAppService;
using P = Zalvotia.Ics.Production.Components.IProductionPouringAppService;
using C = Zalvotia.Ics.Production.Components.IProductionSprayCuringAppService;
using Pl = Zalvotia.Ics.Production.Components.IProductionPlanAppService;
using I = Zalvotia.Ics.Production.Components.IProductionInStorageAppService;
using Cur = Zalvotia.Ics.Production.Components.Dtos.ProductionInStorageCurrentComponentDto;

namespace Zalvotia.Ics.Production.Components;

public class ProductionBindingAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Start_then_end_with_their_refusals()
    {
        var c = await SeedComponentAsync("A#1");
        await AnonymousRefusedAsync<B>(s => s.SubmitBindingStartAsync(new() { Id = c.Id }));
        // Ending before a start is refused with its own message; after the end, a new start is
        // refused too.
        Assert.Equal("Binding has not started.", await RefusedAsync<B>(s => s.SubmitBindingEndAsync(new() { Id = c.Id })));
        await CallAsync<B>(s => s.SubmitBindingStartAsync(new() { Id = c.Id }));
        await AnonymousRefusedAsync<B>(s => s.SubmitBindingEndAsync(new() { Id = c.Id }));
        await CallAsync<B>(s => s.SubmitBindingEndAsync(new() { Id = c.Id }));
        Assert.Equal("Binding has already ended.", await RefusedAsync<B>(s => s.SubmitBindingStartAsync(new() { Id = c.Id })));
        Assert.Equal((true, AdminId), ((await ComponentAsync(c.Id)).IsBindingEnd, (await ComponentAsync(c.Id)).BindingEndUserId));
    }
}

public class ProductionFrameworkAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Start_then_end_with_their_refusals()
    {
        var c = await SeedComponentAsync("A#1");
        Assert.Equal("Framework has not started.", await RefusedAsync<F>(s => s.SubmitFrameworkEndAsync(new() { Id = c.Id })));
        await CallAsync<F>(s => s.SubmitFrameworkStartAsync(new() { Id = c.Id }));
        // A second start is refused with a message that names the component.
        Assert.Equal("Framework of component A#1 has already started.", await RefusedAsync<F>(s => s.SubmitFrameworkStartAsync(new() { Id = c.Id })));
        await AnonymousRefusedAsync<F>(s => s.SubmitFrameworkEndAsync(new() { Id = c.Id }));
        await CallAsync<F>(s => s.SubmitFrameworkEndAsync(new() { Id = c.Id }));
        Assert.Equal((true, AdminId), ((await ComponentAsync(c.Id)).IsFrameworkEnd, (await ComponentAsync(c.Id)).FrameworkEndUserId));
    }
}

public class ProductionPouringAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task End_frees_the_planned_pedestal_unless_xin_bang()
    {
        var (a, x) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("X#1", c => c.IsXinBang = true));
        var (bedA, bedX) = (await SeedPedestalAsync("A", p => p.ComponentId = a.Id), await SeedPedestalAsync("X", p => p.ComponentId = x.Id));
        // Each component gets the bed that holds it as its planned pedestal; X#1 is xin bang.
        await ChangeAsync(c => c.PlanPedestalId = c.Id == a.Id ? bedA.Id : bedX.Id, a.Id, x.Id);

        Assert.Equal("Pouring has not started.", await RefusedAsync<P>(s => s.EndAsync(new() { Id = a.Id })));
        foreach (var c in new[] { a, x })
        {
            await CallAsync<P>(s => s.StartAsync(new() { Id = c.Id }));
            await CallAsync<P>(s => s.EndAsync(new() { Id = c.Id }));
        }
        Assert.Equal("Pouring has already ended.", await RefusedAsync<P>(s => s.StartAsync(new() { Id = a.Id })));
        var freed = await PedestalAsync(bedA.Id);
        // Ending A#1's pouring emptied its planned bed and set it back to Default, while X#1's bed
        // still holds X#1.
        Assert.Equal((null, PrefabricationYardPedestalState.Default, x.Id), (freed.ComponentId, freed.State, (await PedestalAsync(bedX.Id)).ComponentId));
        Assert.Equal((true, AdminId), ((await ComponentAsync(a.Id)).IsPouringEnd, (await ComponentAsync(a.Id)).PouringEndUserId));

        // Ending again after the bed went to another component leaves that component on it.
        await WithUnitOfWorkAsync(async sp => (await sp.GetRequiredService<IPrefabricationYardPedestalRepository>().GetAsync(bedA.Id)).ComponentId = x.Id);
        // A second end is not refused, unlike a start after the end.
        await CallAsync<P>(s => s.EndAsync(new() { Id = a.Id }));
        Assert.Equal(x.Id, (await PedestalAsync(bedA.Id)).ComponentId);
    }
}

public class ProductionSprayCuringAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Start_binds_the_client_and_end_releases_it_storing_averages_past_default_and_seconds()
    {
        var c = await SeedComponentAsync("A#1");
        var client = await SeedAsync(new SteamCuringClient());
        // The Default record's 99s must not count. The Curing and Completed records average to
        // humidity (60 + 80) / 2 = 70 and temperature (20 + 30) / 2 = 25.
        foreach (var (status, h, t) in new[] { (SteamCuringRecordStatus.Default, 99f, 99f), (SteamCuringRecordStatus.Curing, 60f, 20f), (SteamCuringRecordStatus.Completed, 80f, 30f) })
            await SeedAsync(new SteamCuringRecord { ComponentId = c.Id, Status = status, Humidity = h, Temperature1 = t });
        var start = DateTime.Today.AddHours(8);

        Assert.Equal("Spray curing has not started.", await RefusedAsync<C>(s => s.EndAsync(new() { Id = c.Id })));
        await CallAsync<C>(s => s.StartAsync(new() { Id = c.Id, Time = start, SteamCuringClientId = client.Id }));
        var bound = await FindAsync<SteamCuringClient>(client.Id);
        // Starting binds the client to the component by id and number; ending sets its ComponentId
        // back to null.
        Assert.Equal((c.Id, "A#1"), (bound.ComponentId, bound.ComponentName));
        await CallAsync<C>(s => s.EndAsync(new() { Id = c.Id, Time = start.AddHours(12) }));
        Assert.Equal("Spray curing has already ended.", await RefusedAsync<C>(s => s.StartAsync(new() { Id = c.Id })));

        var e = await ComponentAsync(c.Id);
        Assert.Null((await FindAsync<SteamCuringClient>(client.Id)).ComponentId);
        // The end is 12 hours after the start, stored as 12 × 3600 = 43200 seconds.
        Assert.Equal((70f, 25f, 43200.0), (e.GetProperty<float>("SteamCuringHumidity"), e.GetProperty<float>("SteamCuringTemperature"), e.GetProperty<double>("SteamCuringTime")));
    }
}

public class ProductionPlanAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Plans_submit_and_delete_with_their_refusals_and_a_refused_call_saves_nothing()
    {
        var type = await SeedAsync(new PrefabricationYardProductionType { Code = "T1" });
        var bed = await SeedPedestalAsync("Bed", p => p.ProductionTypeId = type.Id);
        var (a, b, c) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("A#2"), await SeedComponentAsync("A#3", x => x.IsMonthlyPlan = true));

        Assert.Equal("The pedestal is required.", await RefusedAsync<Pl>(s => s.SubmitPlanAsync(new() { Id = a.Id })));
        await CallAsync<Pl>(s => s.SubmitPlanAsync(new() { Id = a.Id, PedestalId = bed.Id }));
        var (taken, planned) = (await PedestalAsync(bed.Id), await ComponentAsync(a.Id));
        // Planning marks the bed Used and copies the code of its production type, "T1", into the
        // component's Type.
        Assert.Equal((a.Id, PrefabricationYardPedestalState.Used, "T1", bed.Id), (taken.ComponentId, taken.State, planned.Type, planned.PlanPedestalId));
        Assert.Contains("A#1", await RefusedAsync<Pl>(s => s.SubmitPlanAsync(new() { Id = a.Id, PedestalId = bed.Id })));
        await CallAsync<Pl>(s => s.DeleteManyPlanAsync([a.Id]));
        Assert.False((await ComponentAsync(a.Id)).IsPlan);

        await CallAsync<Pl>(s => s.SubmitMonthlyPlanAsync(new() { Id = a.Id }));
        await CallAsync<Pl>(s => s.SubmitWeeklyPlanAsync(new() { Id = a.Id }));
        // A second weekly plan is refused, and deleting the monthly plan is refused while the
        // weekly one stands.
        Assert.Equal("Component A#1 is already in a weekly plan.", await RefusedAsync<Pl>(s => s.SubmitWeeklyPlanAsync(new() { Id = a.Id })));
        Assert.Contains("A#1", await RefusedAsync<Pl>(s => s.DeleteManyMonthlyPlanAsync([a.Id])));
        // A#2 has no weekly plan, so the call is refused for both; deleting A#1's weekly plan,
        // then its monthly plan, succeeds.
        Assert.Contains("A#2", await RefusedAsync<Pl>(s => s.DeleteManyWeeklyPlanAsync([a.Id, b.Id])));
        await CallAsync<Pl>(s => s.DeleteManyWeeklyPlanAsync([a.Id]));
        await CallAsync<Pl>(s => s.DeleteManyMonthlyPlanAsync([a.Id]));
        Assert.False((await ComponentAsync(a.Id)).IsMonthlyPlan || (await ComponentAsync(a.Id)).IsWeeklyPlan);

        // A#1 to A#3 all have beam order "A" and the default straddle type "S1", so this input
        // covers all three.
        var order = new SubmitBeamOrderMonthlyPlanInputDto { ProjectId = ProjectId, StraddleType = "S1", BeamOrder = "A" };
        Assert.Contains("A#3", await RefusedAsync<Pl>(s => s.SubmitBeamOrderMonthlyPlanAsync(order)));
        // A#3 already has a monthly plan, so the call is refused as a whole and A#1 and A#2 stay
        // unplanned.
        Assert.False((await ComponentAsync(a.Id)).IsMonthlyPlan || (await ComponentAsync(b.Id)).IsMonthlyPlan);
        await CallAsync<Pl>(s => s.DeleteManyMonthlyPlanAsync([c.Id]));
        await CallAsync<Pl>(s => s.SubmitBeamOrderMonthlyPlanAsync(order));
        Assert.True((await ComponentAsync(a.Id)).IsMonthlyPlan && (await ComponentAsync(b.Id)).IsMonthlyPlan);
    }
}

public class ProductionInStorageAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Submit_takes_lower_then_upper_slot_and_publishes_and_the_gantry_list_refuses_what_cannot_go_in()
    {
        var slot = await SeedPedestalAsync("Slot");
        var (a, b, c) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("A#2"), await SeedComponentAsync("A#3"));
        // The first submit takes the slot's lower position and the second the upper one.
        foreach (var x in new[] { a, b }) await CallAsync<I>(s => s.SubmitAsync(new() { Id = x.Id, PedestalId = slot.Id }));
        Assert.Equal("The pedestal is occupied.", await RefusedAsync<I>(s => s.SubmitAsync(new() { Id = c.Id, PedestalId = slot.Id })));
        var p = await PedestalAsync(slot.Id);
        Assert.Equal((a.Id, b.Id, false), (p.ComponentId, p.ComponentId2, (await ComponentAsync(c.Id)).IsInStorage));
        // Only the two accepted submits published an event, in call order; the second went to the
        // upper position.
        Assert.Equal([("A#1", false), ("A#2", true)], Published.OfType<ProductionComponentInStorageEto>().Select(e => (e.Component.No, e.Component.InStoragePedestalTop)));

        var (gantry, cured) = (Guid.NewGuid(), await SeedComponentAsync("C#1", x => x.IsSprayCuring = x.IsSprayCuringEnd = true));
        Task<Cur> Add(Guid id, Guid g) => CallAsync<I, Cur>(s => s.AddCurrentComponentAsync(new() { GantryId = g, ComponentId = id }));
        Assert.Equal("Component A#1 is already in storage.", await RefusedAsync(() => Add(a.Id, gantry)));
        Assert.Equal("Spray curing of component A#3 has not ended.", await RefusedAsync(() => Add(c.Id, gantry)));
        await Add(cured.Id, gantry);
        // The same component cannot be added twice to one gantry, though another gantry accepts
        // it.
        Assert.Contains("C#1", await RefusedAsync(() => Add(cured.Id, gantry)));
        await Add(cured.Id, Guid.NewGuid());
        Assert.Equal("C#1", (await CallAsync<I, Cur>(s => s.GetCurrentComponentAsync(gantry))).List.Single().No);
        // A gantry with nothing added gives an empty list, not a refusal.
        Assert.Empty((await CallAsync<I, Cur>(s => s.GetCurrentComponentAsync(Guid.NewGuid()))).List);
    }
}

public class ProductionOutStoragePlanAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Submit_requests_out_storage_once()
    {
        var c = await SeedComponentAsync("A#1");
        await AnonymousRefusedAsync<IProductionOutStoragePlanAppService>(s => s.SubmitAsync(new() { Id = c.Id }));
        await CallAsync<IProductionOutStoragePlanAppService>(s => s.SubmitAsync(new() { Id = c.Id, Remark = "r" }));
        // The second submit is refused, and the remark of the first is kept.
        Assert.Equal("Out storage of component A#1 has already been requested.", await RefusedAsync<IProductionOutStoragePlanAppService>(s => s.SubmitAsync(new() { Id = c.Id })));
        Assert.Equal((true, "r"), ((await ComponentAsync(c.Id)).IsOutStoragePlan, (await ComponentAsync(c.Id)).OutStoragePlanRemark));
    }
}

public class ProductionStorageAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Storage_component_list_holds_what_is_in_that_storage_and_not_out()
    {
        var store = await SeedAsync(new PrefabricationYardStorage { Name = "Store" });
        foreach (var (no, storeId, isOut) in new[] { ("A#1", store.Id, false), ("A#2", store.Id, true), ("A#3", Guid.NewGuid(), false) })
            await SeedComponentAsync(no, x => { x.IsInStorage = true; x.IsOutStorage = isOut; x.InStorageStorageId = storeId; });
        // A#2 is out of storage and A#3 is in another storage, so only A#1 is listed.
        var list = await CallAsync<IProductionStorageAppService, ListResultDto<ProductionComponentDto>>(s => s.GetStorageComponentListAsync(store.Id));
        Assert.Equal(("A#1", "Store"), (list.Items.Single().No, list.Items.Single().InStorageStorageName));
    }
}

public class ProductionComponentFieldAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Get_list_parses_the_component_fields_setting()
    {
        // Entries are split by '|' and then by ',' into name, field and an optional render field.
        // "Mark,MarkNo" has no third part, so its render field is expected to be null.
        Configuration["Settings:Production.ComponentFields"] = "Mark,MarkNo|Weight,Weight,WeightText";
        var fields = await CallAsync<IProductionComponentFieldAppService, ListResultDto<ProductionComponentFieldDto>>(s => s.GetListAsync());
        Assert.Equal([("Mark", "MarkNo", null), ("Weight", "Weight", "WeightText")], fields.Items.Select(f => (f.Name, f.Field, f.RenderField)));
    }
}

public class ProductionComponentLocalEventHandlerTests : ComponentTestBase
{
    [Fact]
    public async Task A_state_change_is_stored_and_announced_once_to_the_next_steps_group()
    {
        ProjectId = (await SeedAsync(new ProjectInfo { Name = "Bridge" })).Id;
        var group = Guid.NewGuid();
        // Messages for the pouring start step go to this group.
        await SeedAsync(new ProductionProcessesSetting { Processes = ProductionComponentCurrentState.ProductionPouringStart, MessageGroupId = group });
        var c = await SeedComponentAsync("A#1", x => x.IsPlan = true);
        await ChangeAsync(x => x.Remark = "again", c.Id);

        Assert.Equal(ProductionComponentCurrentState.ProductionPlan, (await ComponentAsync(c.Id)).CurrentState);
        // IsPlan gives the state ProductionPlan, and one message is sent, about the next step,
        // pouring start. The later save through ChangeAsync must not send a second.
        var sent = Assert.Single(Published.OfType<MessageCenterWxRecordEto>());
        Assert.Equal(("Pouring started", "A#1", "Bridge", group), (sent.AlarmType, sent.ClientName, sent.ProjectName, sent.GroupId));
    }

    [Fact]
    public async Task After_pouring_ends_the_state_is_spray_curing_and_the_planned_pedestal_is_freed_in_its_three_cases()
    {
        var (a, b, c, d, x) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("B#1"), await SeedComponentAsync("C#1"), await SeedComponentAsync("D#1"), await SeedComponentAsync("X#1", x => x.IsXinBang = true));
        var (curing, notCuring) = (await SeedComponentAsync("O#1", x => x.IsSprayCuring = true), await SeedComponentAsync("O#2"));
        // A line plan's id can hold a bed in place of a component; its component ids are stored
        // joined by commas.
        async Task<Guid> Plan(params Guid[] ids) => (await SeedAsync(new ProductionLinePlan { ComponentIdArr = string.Join(",", ids) })).Id;
        var beds = new Dictionary<Guid, PrefabricationYardPedestal>();
        foreach (var (comp, holder) in new[] { (a, a.Id), (b, await Plan(b.Id, curing.Id)), (c, await Plan(c.Id, notCuring.Id)), (d, await Plan(d.Id)), (x, x.Id) })
            beds[comp.Id] = await SeedPedestalAsync(comp.No, p => p.ComponentId = holder);
        await ChangeAsync(e => { e.PlanPedestalId = beds[e.Id].Id; e.IsPouringEnd = true; e.PouringEndUserId = AdminId; }, a.Id, b.Id, c.Id, d.Id, x.Id);

        async Task<bool> Freed(ProductionComponent comp) => (await PedestalAsync(beds[comp.Id].Id)).ComponentId == null;
        // A's bed holds A itself, and D's is held by a plan of D alone. B's is held by a plan
        // whose other component has started spray curing. All three are freed. C's plan includes
        // O#2, which has not started, so it is kept, and X#1's bed stays because it is xin bang.
        Assert.Equal((true, true, false, true, false), (await Freed(a), await Freed(b), await Freed(c), await Freed(d), await Freed(x)));
        var (ended, xin) = (await ComponentAsync(a.Id), await ComponentAsync(x.Id));
        // The state moves to ProductionSprayCuring without setting IsSprayCuring; the xin bang
        // component stays at ProductionPouringFinish.
        Assert.Equal((ProductionComponentCurrentState.ProductionSprayCuring, false, ProductionComponentCurrentState.ProductionPouringFinish), (ended.CurrentState, ended.IsSprayCuring, xin.CurrentState));

        Configuration["Features:Ics.Production.SprayCuringAutoStart"] = "true";
        await ChangeAsync(e => e.Remark = "saved again", a.Id);
        // With auto start on, the next save of A#1 is expected to start spray curing and record
        // AdminId as its user.
        Assert.Equal((true, AdminId), ((await ComponentAsync(a.Id)).IsSprayCuring, (await ComponentAsync(a.Id)).SprayCuringUserId));
    }
}
