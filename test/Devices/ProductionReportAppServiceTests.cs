/*
 * Checks the production report service against seeded projects, components and pedestals, with
 * each expected number traceable to the seed data. SeedAsync writes the projects, unit project and
 * part project and fills the _p1, _p2, _u1 and _pt1 fields, so it must run before any assertion
 * that uses those ids. C builds components and marks a Beta one by a non-empty ProjectId, which
 * SeedAsync then swaps for Beta's real id. One test covers pedestal reports, one covers totals and
 * progress percentages, and one covers day, month and year period statements.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Reports.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Reports;

public class ProductionReportAppServiceTests : ProductionTestBase
{
    /// <summary>
    /// Ids of the seeded Alpha project, Beta project, unit project and part project, set only by
    /// SeedAsync.
    /// </summary>
    private Guid _p1, _p2, _u1, _pt1;

    private Task<T> ReportAsync<T>(Func<IProductionReportAppService, Task<T>> call) => CallAsync(call);

    /// <summary>Projects "Alpha" and "Beta" (Beta not of the Production system), a unit and a part project, and the given components.</summary>
    private Task SeedAsync(params ProductionComponent[] components) => WithUnitOfWorkAsync(async sp =>
    {
        var projects = sp.GetRequiredService<IRepository<ProjectInfo, Guid>>();
        _p1 = (await projects.InsertAsync(new ProjectInfo { Name = "Alpha", SysNo = "Production" }, true)).Id;
        _p2 = (await projects.InsertAsync(new ProjectInfo { Name = "Beta", SysNo = "Other" }, true)).Id;
        _u1 = (await sp.GetRequiredService<IRepository<UnitProject, Guid>>().InsertAsync(new UnitProject { Name = "U1", SysNo = "Production" }, true)).Id;
        _pt1 = (await sp.GetRequiredService<IRepository<PartProject, Guid>>().InsertAsync(new PartProject { Name = "Pt1", SysNo = "Production" }, true)).Id;
        foreach (var c in components)
        {
            // C leaves ProjectId empty for Alpha and puts a random Guid for Beta, so emptiness is
            // the only marker: any non-empty id is redirected to Beta.
            c.ProjectId = c.ProjectId == Guid.Empty ? _p1 : _p2;
            // Only Alpha components get the unit project. ??= keeps a part project the caller set,
            // as k7 does below; the others default to Pt1.
            if (c.ProjectId == _p1) { c.UnitProjectId = _u1; c.PartProjectId ??= _pt1; }
            await sp.GetRequiredService<IProductionComponentRepository>().InsertAsync(c, true);
        }
    });

    /// <summary>A component of project Alpha, or of Beta when <paramref name="beta"/>.</summary>
    private static ProductionComponent C(bool beta = false, string beam = "B1", float fangLiang = 12.5f)
    {
        // No and BeamOrder both take the beam string.
        var c = new ProductionComponent(Guid.NewGuid()) { ProjectId = beta ? Guid.NewGuid() : Guid.Empty, No = beam, BeamOrder = beam, StraddleType = "S1", Type = "T" };
        // FangLiang is stored as an extra property; the period reports below read it as cubic
        // metres per component, e.g. four poured components at 12.5 give 50.
        c.SetProperty("FangLiang", fangLiang);
        return c;
    }

    [Fact]
    public async Task Pedestal_reports_list_a_group_count_slots_and_count_plans_per_month()
    {
        // First day of the current month; plan times are whole months back from it.
        var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        var held = C();
        held.IsPlan = true; held.PlanTime = month.AddMonths(-1);
        var first = C(); first.IsPlan = true; first.PlanTime = month.AddMonths(-12);
        var old = C(); old.IsPlan = true; old.PlanTime = month.AddMonths(-13);
        var other = C(); other.IsPlan = true; other.PlanTime = month.AddMonths(-1); other.Type = "X";
        // IsPlan stays false, so this component must not be counted although its PlanTime matches
        // held's.
        var unplanned = C(); unplanned.PlanTime = month.AddMonths(-1);
        await SeedAsync(held, first, old, other, unplanned);

        // g1 and g2 share areaId; g3 lies in another area, so the area report must leave it out.
        Guid areaId = Guid.NewGuid(), g1 = default, g2 = default, g3 = default;
        await WithUnitOfWorkAsync(async sp =>
        {
            var groups = sp.GetRequiredService<IPrefabricationYardPedestalGroupRepository>();
            g1 = (await groups.InsertAsync(new PrefabricationYardPedestalGroup { AreaId = areaId, Name = "G1" }, true)).Id;
            g2 = (await groups.InsertAsync(new PrefabricationYardPedestalGroup { AreaId = areaId, Name = "G2" }, true)).Id;
            g3 = (await groups.InsertAsync(new PrefabricationYardPedestalGroup { AreaId = Guid.NewGuid(), Name = "G3" }, true)).Id;
            await sp.GetRequiredService<IPrefabricationYardPedestalRepository>().InsertManyAsync(
            [
                new() { GroupId = g1, Index = 2, Name = "P-2", State = PrefabricationYardPedestalState.Occupied, ComponentId = held.Id, ComponentCode = "B1" },
                new() { GroupId = g1, Index = 1, Name = "P-1", State = PrefabricationYardPedestalState.Free, ComponentId2 = Guid.NewGuid() },
                new() { GroupId = g1, Index = 3, Name = "P-3", State = PrefabricationYardPedestalState.ComponentPlan, ComponentId = Guid.NewGuid() },
                new() { GroupId = g2, Index = 1, Name = "D-1", PedestalType = PrefabricationYardPedestalType.DemoldingPedestal, ComponentId = Guid.NewGuid() },
                new() { GroupId = g3, Index = 1, Name = "Q-1" },
            ], true);
        });

        var pedestals = (await ReportAsync(s => s.GetPedestalListAsync(g1))).Items;
        // Pedestals were inserted as P-2, P-1, P-3, so this order shows the list is sorted by
        // Index.
        Assert.Equal(["P-1", "P-2", "P-3"], pedestals.Select(p => p.Name));
        // P-2 holds the seeded held component, so its project id and name resolve to Alpha.
        Assert.Equal((_p1, "Alpha", PrefabricationYardPedestalState.Occupied), (pedestals[1].ProjectId!.Value, pedestals[1].ProjectName, pedestals[1].State));
        // P-1 has only ComponentId2 set, and no project is resolved from it.
        Assert.Null(pedestals[0].ProjectId);
        // P-3's ComponentId points at no stored component, so no project name is found.
        Assert.Null(pedestals[2].ProjectName);

        var area = (await ReportAsync(s => s.GetPedestalAreaReportAsync(areaId))).Items.OrderBy(d => d.Name);
        // Each pedestal counts as two slots. G1's three pedestals give Count 6, and its three
        // filled ComponentId or ComponentId2 values give UseCount 3, P-1 included although its
        // state is Free. G2's one pedestal gives 2 and 1.
        Assert.Equal([("G1", 6, 3), ("G2", 2, 1)], area.Select(d => (d.Name, d.Count, d.UseCount)));

        var production = (await ReportAsync(s => s.GetProductionPedestalCountListAsync())).Items.OrderBy(d => d.Name);
        // G2 is missing because its only pedestal is a demolding pedestal, and G3 appears though
        // it sits in another area. Count here is pedestals, not slots: G1's UseCount 2 matches P-2
        // and P-3, the two with ComponentId set.
        Assert.Equal([("G1", 3, 2), ("G3", 1, 0)], production.Select(d => (d.Name, d.Count, d.UseCount)));

        var monthly = (await ReportAsync(s => s.GetPedestalMonthlyCountListAsync("T"))).Items;
        // On the first day of a month the list has 12 entries, otherwise 13; either way it starts
        // twelve months back.
        Assert.Equal(DateTime.Today.Day > 1 ? 13 : 12, monthly.Count);
        Assert.Equal((month.AddMonths(-12), 1), (monthly[0].Time, monthly[0].Count));
        Assert.Equal(1, monthly.Single(m => m.Time == month.AddMonths(-1)).Count);
        // The sum of 2 is held plus first. old lies 13 months back, other has Type X and unplanned
        // has IsPlan false.
        Assert.Equal(2, monthly.Sum(m => m.Count));
    }

    [Fact]
    public async Task Count_and_progress_reports_truncate_progress_to_two_decimals()
    {
        // With nothing seeded, every total equals a default GetTotlaCountDto.
        Assert.Equivalent(new GetTotlaCountDto(), await ReportAsync(s => s.GetTotlaCountAsync()));

        var a = C(); a.IsPlan = a.IsPouringOrder = a.IsPouringEnd = a.IsSprayCuringEnd = a.IsInStorage = true;
        var b = C(); b.IsPlan = b.IsPouringEnd = b.IsSprayCuringEnd = b.IsInStorage = b.IsOutStorage = true;
        var c = C(); c.IsPlan = true;
        var d = C(beta: true, beam: "B2"); d.IsPouringEnd = true;
        await SeedAsync(a, b, c, d);

        // Totals span both projects. AllCount 4 includes Beta's d, PlanCount 3 is a, b and c, and
        // PouringOrderCount 1 is a. InStorageCount 2 is a and b, and only b is out of storage.
        Assert.Equivalent(new GetTotlaCountDto { AllCount = 4, PlanCount = 3, PouringOrderCount = 1, InStorageCount = 2, OutStorageCount = 1 },
            await ReportAsync(s => s.GetTotlaCountAsync()));

        // Spray-curing-finished against all: 2 of 3 gives 66.66 (not 66.67); Beta has none.
        var progress = (await ReportAsync(s => s.GetProjectProgressListAsync())).Items;
        // This list still names Beta, unlike the count list below.
        Assert.Equal([("Alpha", 3, 2, 66.66), ("Beta", 1, 0, 0)], progress.Select(p => (p.ProjectName, p.Count, p.InStorageCount, p.Progress)));

        // Poured against all: 2 of 3 gives 66.66, Beta's one poured gives 100; Beta is not a Production project, so it has no name.
        var rows = (await ReportAsync(s => s.GetProjectCountListAsync(new()))).Items;
        var alpha = rows.Single(r => r.ProjectId == _p1);
        // PouringEndCount 2 is a and b. The unit and part names come from the ids SeedAsync gave
        // Alpha components.
        Assert.Equal(("Alpha", "U1", "Pt1", 3, 3, 1, 2, 2, 1, 66.66),
            (alpha.ProjectName, alpha.UnitProjectName, alpha.PartProjectName, alpha.AllCount, alpha.PlanCount, alpha.PouringOrderCount,
             alpha.PouringEndCount, alpha.InStorageCount, alpha.OutStorageCount, alpha.Progress));
        var beta = Assert.Single((await ReportAsync(s => s.GetProjectCountListAsync(new() { ProjectId = _p2 }))).Items);
        Assert.Equal((null, 1, 100.0), (beta.ProjectName, beta.AllCount, beta.Progress));
    }

    [Fact]
    public async Task Period_reports_count_per_group_per_day_and_per_month()
    {
        // First day of the month two months back; the period below runs from s0 to ten days later.
        var s0 = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
        // k1 plans and pours inside the period. k2 is planned before it but pours and enters
        // storage inside. k3 pours two days before s0, and k4 pours the next month. k5 is Beta's
        // only component, planned on day 2 and never poured.
        var k1 = C(); k1.PlanTime = s0.AddDays(1); k1.PouringEndTime = s0.AddDays(1);
        var k2 = C(); k2.PlanTime = s0.AddDays(-5); k2.PouringEndTime = s0.AddDays(3); k2.InStorageTime = s0.AddDays(4);
        var k3 = C(); k3.PlanTime = s0.AddDays(-20); k3.PouringEndTime = s0.AddDays(-2);
        var k4 = C(); k4.PouringEndTime = s0.AddMonths(1).AddDays(2);
        var k5 = C(beta: true, beam: "B2", fangLiang: 3); k5.PlanTime = s0.AddDays(2);
        // B1 also in straddle type S2 and in a second part project: rows of their own.
        var k6 = C(); k6.StraddleType = "S2"; k6.PouringEndTime = s0.AddDays(5);
        var k7 = C(); k7.PartProjectId = Guid.NewGuid(); k7.PouringEndTime = s0.AddDays(6);
        await SeedAsync(k1, k2, k3, k4, k5, k6, k7);
        var period = new ProductionReportMonthlyRequestDto { StartDate = s0, EndDate = s0.AddDays(10) };

        var monthly = await ReportAsync(s => s.GetMonthlyListAsync(period));
        var b1 = monthly.Single(r => r.BeamOrder == "B1");
        // PlanRecordCount 1 is k1 alone, since k2 and k3 were planned before s0. InStorageCount 1
        // is k2's entry on day 4.
        Assert.Equal(("Alpha", "U1", "Pt1", 2, 1, 2, 1, 0),
            (b1.ProjectName, b1.UnitProjectName, b1.PartProjectName, b1.Count, b1.PlanRecordCount, b1.PouringCount, b1.InStorageCount, b1.OutStorageCount));
        var b2 = Assert.Single(await ReportAsync(s => s.GetMonthlyListAsync(new() { ProjectId = _p2, StartDate = s0, EndDate = s0.AddDays(10) })));
        // Filtering by Beta leaves k5: planned on day 2 and never poured.
        Assert.Equal(("B2", 1, 1, 0), (b2.BeamOrder, b2.Count, b2.PlanRecordCount, b2.PouringCount));

        var progress = Assert.Single(await ReportAsync(s => s.GetProgressListAsync(period)));
        // Alpha's six B1 components form one row across straddle types and part projects. k3,
        // poured before s0, gives LastCount 1, and NowCount is 6 - 1 = 5. k1, k2, k6 and k7,
        // poured inside the period, give NowCompleteCount 4, so TotalCubicMeter is 4 × 12.5 = 50,
        // while CubicMeter is one component's 12.5.
        Assert.Equal(("Alpha", "U1", "B1", 6, 1, 5, 4, 12.5f, 50f),
            (progress.ProjectName, progress.UnitProjectName, progress.BeamOrder, progress.TotelCount, progress.LastCount, progress.NowCount,
             progress.NowCompleteCount, progress.CubicMeter, progress.TotalCubicMeter));

        var statements = await ReportAsync(s => s.GetMonthlyStatementListAsync(period));
        Assert.Equal(3, statements.Count);
        var statement = statements.Single(r => r.PartProjectId == _pt1 && r.StraddleType == "S1");
        // CompletedList holds one entry per day from StartDate, ten in all. k1 poured on day 1 and
        // k2 on day 3; k3 and k4 fall outside and add nothing.
        Assert.Equal([0, 1, 0, 1, 0, 0, 0, 0, 0, 0], statement.CompletedList);
        // TotalCubicMeter is the two completions at 12.5 each.
        Assert.Equal(("Alpha", "B1", 2, 25f), (statement.ProjectName, statement.BeamOrder, statement.TotalCompleted, statement.TotalCubicMeter));
        // k6 pours on day 5 and k7 on day 6, each in its own row.
        Assert.Equal([0, 0, 0, 0, 0, 1, 0, 0, 0, 0], statements.Single(r => r.StraddleType == "S2").CompletedList);
        Assert.Equal([0, 0, 0, 0, 0, 0, 1, 0, 0, 0], statements.Single(r => r.PartProjectId == k7.PartProjectId).CompletedList);

        // Yearly rows split B1 by straddle type only, so k7 joins the S1 row despite its other
        // part project. The two-month range gives two CompletedList entries per row.
        var yearly = await ReportAsync(s => s.GetYearlyStatementListAsync(new() { StartDate = s0, EndDate = s0.AddMonths(2) }));
        Assert.Equal(["B1", "B1", "B2"], yearly.Select(y => y.BeamOrder));
        var s1 = yearly.Single(y => y.BeamOrder == "B1" && y.StraddleType == "S1");
        // AllCount 5 is k1, k2, k3, k4 and k7. k3's earlier pour gives LastCount 1, and the other
        // four completions give 4 × 12.5 = 50.
        Assert.Equal((5, 1, 4, 50f), (s1.AllCount, s1.LastCount, s1.TotalCompleted, s1.TotalCubicMeter));
        // k1, k2 and k7 pour in s0's month and k4 in the next.
        Assert.Equal([3, 1], s1.CompletedList);
        var s2 = yearly.Single(y => y.StraddleType == "S2");
        Assert.Equal((1, 1), (s2.AllCount, s2.TotalCompleted));
        Assert.Equal([1, 0], s2.CompletedList);
        // The B2 row appears without a project filter, with zero completions since k5 never
        // poured.
        Assert.Equal([0, 0], yearly[2].CompletedList);
        var beta = Assert.Single(await ReportAsync(s => s.GetYearlyStatementListAsync(new() { ProjectId = _p2, StartDate = s0, EndDate = s0.AddMonths(2) })));
        // CubicMeter here is k5's FangLiang of 3.
        Assert.Equal((1, 3f), (beta.AllCount, beta.CubicMeter));
    }
}
