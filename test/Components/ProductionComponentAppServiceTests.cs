/*
 * Drives the production component application service through create and upsert, reads with names
 * filled in, list filters, plan and monthly plan, in and out storage with pedestal slots, spray
 * curing, reports and beam-order lists. Most tests seed rows through the base class, call the
 * service, then read entities back in separate units of work, so what is asserted is what was
 * saved. A refusal is checked through its exception message, often only for the component number
 * it names, and several refused calls are followed by reads proving that nothing was changed.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.PrefabricationYard.Storages;
using Zalvotia.Ics.ProjectManagement.Projects;
using A = Volo.Abp.Application.Dtos.ListResultDto<Zalvotia.Ics.Production.Components.Dtos.InStorageCountReportDto>;
using L = Volo.Abp.Application.Dtos.ListResultDto<Zalvotia.Ics.Production.Components.Dtos.ProductionComponentTimeCountReportDto>;
using R = Zalvotia.Ics.Production.Enums.ProductionComponentRequestStatus;
using S = Zalvotia.Ics.Production.Components.IProductionComponentAppService;

namespace Zalvotia.Ics.Production.Components;

public class ProductionComponentAppServiceTests : ComponentTestBase
{
    [Fact]
    public async Task Create_then_get_in_another_unit_of_work_reads_it_back()
    {
        var projectId = Guid.NewGuid();
        var created = await CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.CreateAsync(
            new CreateProductionComponentDto { ProjectId = projectId, No = "B2#7", BeamOrder = "B2", StraddleType = "", Remark = "", Type = "" }));

        var read = await CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.GetAsync(created.Id));

        Assert.Equal("B2#7", read.No);
        // NoOrder is expected to pad the number after '#' to four digits: "B2#7" gives "B2#0007".
        Assert.Equal("B2#0007", read.NoOrder);
        Assert.Equal(projectId, read.ProjectId);
    }

    [Fact]
    public async Task Second_create_with_same_project_and_no_updates_the_first_then_update_and_delete()
    {
        var first = await CallAsync<S, ProductionComponentDto>(s => s.CreateAsync(new() { ProjectId = ProjectId, No = "B#1", Remark = "a" }));
        // A second create with the same project and number returns the first row's id and
        // overwrites its remark instead of inserting.
        var second = await CallAsync<S, ProductionComponentDto>(s => s.CreateAsync(new() { ProjectId = ProjectId, No = "B#1", Remark = "b" }));
        Assert.Equal((first.Id, "b"), (second.Id, (await ComponentAsync(first.Id)).Remark));
        // Only the unit project differs, which is enough to make a separate row.
        var otherUnit = await CallAsync<S, ProductionComponentDto>(s => s.CreateAsync(new() { ProjectId = ProjectId, UnitProjectId = Guid.NewGuid(), No = "B#1" }));
        Assert.NotEqual(first.Id, otherUnit.Id);
        await AnonymousRefusedAsync<S>(s => s.CreateAsync(new() { ProjectId = ProjectId, No = "B#2" }));
        await AnonymousRefusedAsync<S>(s => s.CreateListAsync([new() { ProjectId = ProjectId, No = "B#2" }]));

        await AnonymousRefusedAsync<S>(s => s.UpdateAsync(first.Id, new() { Remark = "x" }));
        var updated = await CallAsync<S, ProductionComponentDto>(s => s.UpdateAsync(first.Id, new() { Remark = "c" }));
        // The update dto gives no number, yet the number stays "B#1" while the remark changes.
        Assert.Equal(("c", "B#1"), (updated.Remark, updated.No));
        await CallAsync<S>(s => s.DeleteAsync(first.Id));
        // After the delete, reading the id fails with EntityNotFoundException rather than
        // returning an empty result.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => CallAsync<S, ProductionComponentDto>(s => s.GetAsync(first.Id)));
    }

    [Fact]
    public async Task Get_and_get_list_fill_project_unit_pedestal_storage_and_user_names()
    {
        // ProjectId is replaced before seeding, so the component belongs to the seeded project and
        // its name can be filled in.
        ProjectId = (await SeedAsync(new ProjectInfo { Name = "Bridge", SysNo = "Production" })).Id;
        var unit = await SeedAsync(new UnitProject { Name = "Unit", SysNo = "Production" });
        var (bed, store) = (await SeedPedestalAsync("Bed"), await SeedAsync(new PrefabricationYardStorage { Name = "Store" }));
        var c = await SeedComponentAsync("B#1", c => { c.UnitProjectId = unit.Id; c.PlanPedestalId = bed.Id; c.InStorageStorageId = store.Id; c.BindingUserId = AdminId; c.BindingEndUserId = Guid.NewGuid(); });
        // The component sits in the slot's upper position (ComponentId2); the lower one holds an
        // unrelated id.
        var slot = await SeedPedestalAsync("Slot", p => { p.ComponentId = Guid.NewGuid(); p.ComponentId2 = c.Id; });
        await ChangeAsync(e => e.InStoragePedestalId = e.PedestalId = slot.Id, c.Id);

        var dto = await CallAsync<S, ProductionComponentDto>(s => s.GetAsync(c.Id));
        var listed = (await CallAsync<S, PagedResultDto<ProductionComponentDto>>(s => s.GetListAsync(new()))).Items.Single();
        // Get and the list are both expected to fill the project, unit, planned pedestal,
        // in-storage pedestal and storage names.
        foreach (var d in new[] { dto, listed })
            Assert.Equal(("Bridge", "Unit", "Bed", "Slot", "Store"), (d.ProjectName, d.UnitProjectName, d.PlanPedestalName, d.InStoragePedestalName, d.InStorageStorageName));
        // PedestalName is "Slot-top", the slot's Name2, because the component is in the upper
        // position. A binding end user id that matches no user gives a null name.
        Assert.Equal(("Slot-top", "Administrator", null), (dto.PedestalName, dto.BindingUserName, dto.BindingEndUserName));
    }

    private async Task<string> NosAsync(ProductionComponentGetListInput input)
    {
        // 100 exceeds every row the tests seed, so checking TotalCount against Items proves that
        // no row was left off the page.
        input.MaxResultCount = 100;
        var page = await CallAsync<S, PagedResultDto<ProductionComponentDto>>(s => s.GetListAsync(input));
        Assert.Equal(page.TotalCount, page.Items.Count);
        // Sorting by length, then ordinally, puts "A#9" before "A#10", the same order Nos
        // produces.
        return string.Join(" ", page.Items.Select(x => x.No).OrderBy(x => x.Length).ThenBy(x => x));
    }

    /// <summary>"3-5 P" means A#3 A#4 A#5 P#1.</summary>
    private static string Nos(string spec) => string.Join(" ", spec.Split(' ').SelectMany(t =>
        char.IsLetter(t[0]) ? [t + "#1"] : t.Split('-') is var r ? Enumerable.Range(int.Parse(r[0]), int.Parse(r[^1]) - int.Parse(r[0]) + 1).Select(i => "A#" + i) : [])
        .OrderBy(x => x.Length).ThenBy(x => x));

    [Fact]
    public async Task Get_list_filters_by_each_status_current_state_skip_ids_and_text()
    {
        // A#n has the first n of these step flags set.
        var steps = ("IsMonthlyPlan IsWeeklyPlan IsPlan IsBinding IsBindingEnd IsFramework IsFrameworkEnd IsPouringOrder IsPouring IsPouringEnd " +
                     "IsSprayCuring IsSprayCuringEnd IsInStorage IsOutStoragePlan IsOutStorage").Split(' ').Select(typeof(ProductionComponent).GetProperty).ToArray();
        var ids = new List<Guid>();
        // Seeds A#0 to A#15, with A#6 at inspection step CleanRM. P#1 and R#1 each have six flags,
        // ending at IsFramework, with the PartRM and RMQM steps. X#1 is xin bang with straddle
        // type "T2" and thirteen flags, ending at IsInStorage.
        foreach (var (no, n, set) in Enumerable.Range(0, 16).Select(n => ("A#" + n, n, (Action<ProductionComponent>)(c => c.InspectionStep = n == 6 ? ProductionInspectionType.CleanRM : default)))
                     .Append(("P#1", 6, c => c.InspectionStep = ProductionInspectionType.PartRM)).Append(("R#1", 6, c => c.InspectionStep = ProductionInspectionType.RMQM))
                     .Append(("X#1", 13, c => { c.IsXinBang = true; c.StraddleType = "T2"; c.InStorageTime = DateTime.Today.AddDays(-40); })))
            ids.Add((await SeedComponentAsync(no, c =>
            {
                foreach (var step in steps.Take(n)) step!.SetValue(c, true);
                (c.PouringOrderStep, c.InStorageTime) = (ProductionPouringOrderStep.Over, n == 13 ? DateTime.Today.AddDays(-40) : DateTime.Today);
                set(c);
            })).Id);

        string[] expected = // by status, in the enum's order
        [
            "0", "1-15 P R X", "1", "2-15 P R X", "0-2", "3-15 P R X", "3", "4-15 P R X", "5-15 P R X", "4", "5", "6-15 P R X", "7-15 X", "6 P R", "6", "P",
            "6 P R", "8-15 X", "7", "8", "9-15 X", "10-15 X", "9", "10", "11-15", "12-15", "11", "11-12", "13-15", "13", "3-12 P R", "13", "14-15", "13-14", "15", "13-14",
        ];
        // The expected strings are picked by (int)status, which counts on the enum running from 0
        // to 35 without gaps; the count check catches an added or removed value.
        Assert.Equal(Enum.GetValues<R>().Length, expected.Length);
        foreach (var status in Enum.GetValues<R>())
            Assert.Equal((status, Nos(expected[(int)status])), (status, await NosAsync(new() { Status = status })));

        // Turning these features on is expected to change what the next three statuses select.
        foreach (var feature in new[] { "EnableMonthlyWeeklyPlan", "EnableInspectionRMQM", "EnableOutStoragePlan" })
            Configuration["Features:Ics.Production." + feature] = "true";
        // A#2 is the only row whose flags end at IsWeeklyPlan, R#1 the only RMQM row, and A#14 the
        // only row whose flags end at IsOutStoragePlan.
        Assert.Equal(Nos("2"), await NosAsync(new() { Status = R.IsWeeklyPlanNo }));
        Assert.Equal(Nos("R"), await NosAsync(new() { Status = R.InspectionStepRMQM }));
        Assert.Equal(Nos("14"), await NosAsync(new() { Status = R.OutStoragePlanYes }));

        // Stored takes the rows that are in storage but not yet out: A#13, A#14 and X#1; A#15 has
        // IsOutStorage.
        Assert.Equal(Nos("13-14 X"), await NosAsync(new() { CurrentState = ProductionComponentCurrentState.Stored }));
        // SkipIds is one comma-separated string; A#0 and A#1 are left out.
        Assert.Equal(Nos("2-15 P R X"), await NosAsync(new() { SkipIds = $"{ids[0]},{ids[1]}" }));
        // "#1" is matched as a substring, so A#1, A#10 to A#15, P#1, R#1 and X#1 all match.
        Assert.Equal(Nos("1 10-15 P R X"), await NosAsync(new() { No = "#1" }));
        // The beam order "P" selects P#1 alone, and the straddle type "T" matches X#1's "T2" while
        // no other row's "S1" matches.
        Assert.Equal((Nos("P"), Nos("X")), (await NosAsync(new() { BeamOrder = "P" }), await NosAsync(new() { StraddleType = "T" })));
    }

    [Fact]
    public async Task Create_list_upserts_by_project_unit_part_and_no_and_inserts_a_repeated_no_once()
    {
        var (unit, part) = (Guid.NewGuid(), Guid.NewGuid());
        var old = await SeedComponentAsync("C#1", c => { c.UnitProjectId = unit; c.PartProjectId = part; });
        // This C#2 has the unit but no part, so the dto for C#2, which gives the part, does not
        // match it by key.
        await SeedComponentAsync("C#2", c => c.UnitProjectId = unit);
        CreateProductionComponentDto Dto(string no) => new() { ProjectId = ProjectId, UnitProjectId = unit, PartProjectId = part, No = no, Remark = "new" };

        await CallAsync<S>(s => s.CreateListAsync([Dto("C#1"), Dto("C#2"), Dto("C#2")]));

        var rows = await WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().GetListAsync());
        var mine = rows.Where(x => x.PartProjectId == part).ToList();
        // Three rows in all: the seeded C#1, updated in place and keeping its id; the seeded C#2
        // outside the part; and one new C#2, although the list gave it twice.
        Assert.Equal((3, 2, old.Id), (rows.Count, mine.Count, mine.Single(x => x.No == "C#1").Id));
        Assert.All(mine, x => Assert.Equal("new", x.Remark));
    }

    [Fact]
    public async Task Plan_and_monthly_plan_submit_and_delete_with_their_refusals()
    {
        var bed = await SeedPedestalAsync("Bed");
        var (a, b, c) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("A#2"), await SeedComponentAsync("A#3", x => x.IsInStorage = true));

        await CallAsync<S>(s => s.SubmitPlanAsync(a.Id, DateTime.Today, "", bed.Id));
        Assert.Equal((true, bed.Id), ((await ComponentAsync(a.Id)).IsPlan, (await ComponentAsync(a.Id)).PedestalId));
        Assert.Contains("A#1", await RefusedAsync<S>(s => s.SubmitPlanAsync(a.Id, DateTime.Today, "", null)));
        // A#2 was never planned and A#3 is in storage, so the whole call is refused, both are
        // named, and A#1 stays planned.
        var offenders = await RefusedAsync<S>(s => s.DeletePlanAsync([a.Id, b.Id, c.Id]));
        Assert.True(offenders.Contains("A#2") && offenders.Contains("A#3") && (await ComponentAsync(a.Id)).IsPlan, offenders);
        await CallAsync<S>(s => s.DeletePlanAsync([a.Id]));
        // Deleting the plan also clears the pedestal the plan set.
        Assert.Equal((false, null), ((await ComponentAsync(a.Id)).IsPlan, (await ComponentAsync(a.Id)).PedestalId));

        await CallAsync<S>(s => s.SubmitMonthlyPlanAsync(b.Id, DateTime.Today));
        Assert.Contains("A#2", await RefusedAsync<S>(s => s.SubmitMonthlyPlanAsync(b.Id, DateTime.Today)));
        Assert.Contains("A#1", await RefusedAsync<S>(s => s.DeleteMonthlyPlanAsync(a.Id)));
        await ChangeAsync(x => x.IsPlan = true, b.Id);
        // A monthly plan cannot be deleted while the component is planned; the call succeeds once
        // IsPlan is cleared again.
        Assert.Equal("Component A#2 is already planned.", await RefusedAsync<S>(s => s.DeleteMonthlyPlanAsync(b.Id)));
        await ChangeAsync(x => x.IsPlan = false, b.Id);
        await CallAsync<S>(s => s.DeleteMonthlyPlanAsync(b.Id));
        Assert.False((await ComponentAsync(b.Id)).IsMonthlyPlan);
    }

    [Fact]
    public async Task In_and_out_storage_take_and_free_pedestal_slots_and_a_refused_call_saves_nothing()
    {
        var (c1, c2, c3) = (await SeedComponentAsync("A#1"), await SeedComponentAsync("A#2"), await SeedComponentAsync("A#3"));
        // bed1 holds c1 and bed3 holds c3, as their planned pedestals set on the next line; the
        // slot starts empty.
        var (bed1, bed3, slot) = (await SeedPedestalAsync("B1", p => p.ComponentId = c1.Id), await SeedPedestalAsync("B3", p => p.ComponentId = c3.Id), await SeedPedestalAsync("Slot"));
        await ChangeAsync(x => x.PlanPedestalId = x.Id == c1.Id ? bed1.Id : bed3.Id, c1.Id, c3.Id);
        Task In(ProductionComponent c) => CallAsync<S>(s => s.SubmitInStorageAsync(c.Id, DateTime.Today, "", slot.Id));

        await In(c1);
        await In(c2);
        // c1 took the lower position and c2 the upper one, so a third component is refused.
        Assert.Equal("The pedestal is occupied.", await RefusedAsync(() => In(c3)));
        var (s1, b1) = (await PedestalAsync(slot.Id), await PedestalAsync(bed1.Id));
        // Going into storage released c1 from its planned bed1, which is now empty and Free.
        Assert.Equal((c1.Id, c2.Id, null, PrefabricationYardPedestalState.Free), (s1.ComponentId, s1.ComponentId2, b1.ComponentId, b1.State));
        // The refused c3 call left bed3 holding c3 and c3 not in storage, so it saved nothing.
        Assert.Equal((c3.Id, false, true), ((await PedestalAsync(bed3.Id)).ComponentId, (await ComponentAsync(c3.Id)).IsInStorage, (await ComponentAsync(c2.Id)).InStoragePedestalTop));

        await CallAsync<S>(s => s.SubmitOutStorageAsync(c1.Id, DateTime.Today, ""));
        // Out storage frees the lower position c1 held, which c3 then takes, so moving c1 back is
        // refused, naming the slot.
        Assert.Equal((null, true), ((await PedestalAsync(slot.Id)).ComponentId, (await ComponentAsync(c1.Id)).IsOutStorage));
        await In(c3);
        Assert.Equal("Component A#1 cannot go back: pedestal Slot is occupied.", await RefusedAsync<S>(s => s.DeleteOutStorageAsync([c1.Id])));

        await CallAsync<S>(s => s.DeleteInStorageAsync([c3.Id]));
        // Undoing c3's in storage puts it back on its planned bed3, which is Occupied again. The
        // slot's lower position is emptied, and c2 stays in the upper one.
        Assert.Equal((false, bed3.Id), ((await ComponentAsync(c3.Id)).IsInStorage, (await ComponentAsync(c3.Id)).PedestalId));
        Assert.Equal((c3.Id, PrefabricationYardPedestalState.Occupied), ((await PedestalAsync(bed3.Id)).ComponentId, (await PedestalAsync(bed3.Id)).State));
        Assert.Equal((null, c2.Id), ((await PedestalAsync(slot.Id)).ComponentId, (await PedestalAsync(slot.Id)).ComponentId2));
    }

    [Fact]
    public async Task Spray_curing_start_and_end_need_a_user_and_keep_their_order()
    {
        var c = await SeedComponentAsync("A#1");
        await AnonymousRefusedAsync<S>(s => s.SubmitSprayCuringStartAsync(c.Id, DateTime.Today));
        Assert.Equal("Spray curing has not started.", await RefusedAsync<S>(s => s.SubmitSprayCuringEndAsync(c.Id, DateTime.Today)));
        await CallAsync<S>(s => s.SubmitSprayCuringStartAsync(c.Id, DateTime.Today));
        await CallAsync<S>(s => s.SubmitSprayCuringEndAsync(c.Id, DateTime.Today));
        Assert.Equal("Spray curing has already ended.", await RefusedAsync<S>(s => s.SubmitSprayCuringStartAsync(c.Id, DateTime.Today)));
        // The end is recorded with AdminId, the user of the accepted calls.
        Assert.Equal((true, AdminId), ((await ComponentAsync(c.Id)).IsSprayCuringEnd, (await ComponentAsync(c.Id)).SprayCuringEndUserId));
    }

    [Fact]
    public async Task Reports_count_by_type_month_area_and_production_type()
    {
        // First day of the previous month. Adding 3 or 20 days to a first day stays inside any
        // month, so every seeded time falls in this month.
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
        foreach (var code in new[] { "T1", "T2" }) await SeedAsync(new PrefabricationYardProductionType { Code = code, Name = "Type " + code });
        await SeedComponentAsync("A#1", c => { c.Type = "T1"; c.IsPlan = c.IsBindingEnd = true; c.PlanTime = month; });
        await SeedComponentAsync("A#2", c => { c.Type = "T1"; c.IsPlan = c.IsInStorage = true; c.PlanTime = month.AddDays(20); c.InStorageTime = month.AddDays(3); });
        await SeedComponentAsync("A#3", c => { c.Type = "T1"; c.IsInStorage = c.IsOutStorage = true; c.InStorageTime = month; });
        await SeedComponentAsync("A#4", c => { c.Type = "T2"; c.IsPlan = c.IsInStorage = true; c.PlanTime = c.InStorageTime = month; });
        await SeedAsync(new PrefabricationYardPedestalArea { Name = "Area A", Index = 1 });
        var group = await SeedAsync(new PrefabricationYardPedestalGroup { AreaId = (await SeedAsync(new PrefabricationYardPedestalArea { Name = "Area B", Index = 2 })).Id });
        await SeedPedestalAsync("P1", p => { p.GroupId = group.Id; p.ComponentId = p.ComponentId2 = Guid.NewGuid(); });
        await SeedPedestalAsync("P2", p => { p.GroupId = group.Id; p.ComponentId = Guid.NewGuid(); });
        await SeedPedestalAsync("P3", p => p.GroupId = group.Id);

        var n = await CallAsync<S, ProductionComponentAllCountReportDto>(s => s.GetCountReportListAsync("T1"));
        // The T1 rows are A#1 to A#3. Planned: A#1 and A#2. Stored: A#2 and A#3. Out: A#3. Binding
        // ended: A#1. A#4 is T2 and not counted.
        Assert.Equal((3, 2, 2, 1, 1), (n.AllCount, n.PlanCount, n.InStorageCount, n.OutStorageCount, n.BindingEndCount));
        var plans = await CallAsync<S, L>(s => s.GetPlanReportListAsync("T1"));
        // Plan buckets are expected to start 11 months before month, and both T1 plans fall in
        // month's bucket.
        Assert.Equal((month.AddMonths(-11), 2), (plans.Items[0].Time, plans.Items.Single(x => x.Time == month).Count));
        var stored = await CallAsync<S, L>(s => s.GetInStorageReportListAsync(null));
        // With no type filter, A#2, A#3 and A#4 were stored in month (A#1 never was), and the
        // buckets are expected to start 10 months before it.
        Assert.Equal((month.AddMonths(-10), 3), (stored.Items[0].Time, stored.Items.Single(x => x.Time == month).Count));
        // Area B's group holds P1 with both positions taken and P2 with one, giving 3. Area A has
        // no pedestals but still appears with 0, ahead of B.
        Assert.Equal([("Area A", 0), ("Area B", 3)], (await CallAsync<S, A>(s => s.GetInStorageCountReportAsync())).Items.Select(x => (x.TypeName, x.Count)));
        var byType = (await CallAsync<S, A>(s => s.GetPedestalStateListAsync())).Items.OrderBy(x => x.Type);
        Assert.Equal([("T1", "Type T1", 1), ("T2", "Type T2", 1)], byType.Select(x => (x.Type, x.TypeName, x.Count)));
    }

    [Fact]
    public async Task Beam_order_lists_group_page_and_name_the_project_and_straddle_types_and_beam_orders_of_a_part()
    {
        ProjectId = (await SeedAsync(new ProjectInfo { Name = "Bridge" })).Id;
        var part = Guid.NewGuid();
        foreach (var (no, straddle) in new[] { ("B10#1", "S1"), ("B2#1", "S1"), ("B2#2", "S1"), ("B1#1", "S2"), ("B1#2", "S1") })
            await SeedComponentAsync(no, c => { c.StraddleType = straddle; c.PartProjectId = part; });
        await SeedComponentAsync("B9#1", c => c.StraddleType = "S3");

        // The part's rows form four beam-order and straddle groups. The two B1 groups come first,
        // then (B2, S1), then (B10, S1), an order in which B10 follows B2. B9#1 has no part and is
        // left out. Skipping 2 and taking 2 leaves the B2 and B10 groups.
        var page = await CallAsync<S, PagedResultDto<ProductionComponentBeamOrderDto>>(s => s.GetBeamOrderListAsync(new() { PartProjectId = part, SkipCount = 2, MaxResultCount = 2 }));
        Assert.Equal(4, page.TotalCount);
        Assert.Equal([("B2", "S1", "Bridge"), ("B10", "S1", "Bridge")], page.Items.Select(x => (x.BeamOrder, x.StraddleType, x.ProjectName)));
        Assert.Equal(["S1", "S2"], (await CallAsync<S, ListResultDto<string>>(s => s.GetAllStraddleTypeListAsync(new() { PartProjectId = part }))).Items.Order());
        // The part's S1 rows give B10, B2 and B1 (from B1#2). Order() sorts them ordinally, so B10
        // precedes B2 here.
        Assert.Equal(["B1", "B10", "B2"], (await CallAsync<S, ListResultDto<string>>(s => s.GetAllBeamOrderListAsync(new() { PartProjectId = part, StraddleType = "S1" }))).Items.Order());
    }
}
