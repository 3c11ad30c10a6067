/*
 * Tests the production line plan service against one demolding pedestal and a few seeded
 * components. Creating a plan marks the components as planned on that pedestal in the order given
 * and shows the plan on the pedestal. A bad request leaves everything unchanged. Deleting a plan
 * removes the pouring order and inspection binding, resets the component flags and frees the
 * pedestal. A plan emptied by an update can still be deleted and frees the pedestal.
 */
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Inspections;
using Zalvotia.Ics.Production.Orders;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.Plans.Dtos;

namespace Zalvotia.Ics.Production.Plans;

public class ProductionLinePlanAppServiceTests : OrdersTestBase
{
    /// <summary>A demolding pedestal "T1" of production type "YL", and components B1#1..n.</summary>
    private async Task<(Guid Pedestal, Guid[] Components)> SeedAsync(int count)
    {
        // The production type code "YL" is what planned components later get as their Type.
        var type = await SeedAsync(new PrefabricationYardProductionType { Code = "YL", Name = "Y" });
        // Each test seeds one pedestal, which PedestalAsync relies on by calling Single.
        var pedestal = await SeedAsync(new PrefabricationYardPedestal { Name = "T1", PedestalType = PrefabricationYardPedestalType.DemoldingPedestal, ProductionTypeId = type.Id });
        var ids = new Guid[count];
        for (var i = 0; i < count; i++)
        {
            // Numbers follow the loop index, so count 3 gives B1#1, B1#2 and B1#3. Each component
            // has a fresh project id and no plan flags set.
            ids[i] = (await SeedAsync(new ProductionComponent { ProjectId = Guid.NewGuid(), No = $"B1#{i + 1}", NoOrder = $"B1#000{i + 1}", BeamOrder = "B1" })).Id;
        }
        return (pedestal.Id, ids);
    }

    /// <summary>
    /// Computed once when the class loads. Create calls send it, and the component check compares
    /// PlanTime to it exactly.
    /// </summary>
    private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

    /// <summary>
    /// Ids are joined in the order given, and that order carries into the plan. A null pedestal or
    /// no ids are passed on as they are, so the refusal tests can use them.
    /// </summary>
    private Task<ProductionLinePlanDto> PlanAsync(Guid? pedestal, params Guid[] ids) => CallAsync<IProductionLinePlanAppService, ProductionLinePlanDto>(
        s => s.CreateAsync(new() { PedestalId = pedestal, PlanTime = Tomorrow, ComponentIdArr = string.Join(",", ids) }));

    private async Task<PrefabricationYardPedestal> PedestalAsync() => (await RowsAsync<PrefabricationYardPedestal>()).Single();

    [Fact]
    public async Task Create_plans_the_components_on_the_pedestal_and_reads_back_with_names()
    {
        var (pedestalId, c) = await SeedAsync(2);

        // The ids are passed in reverse, c[1] before c[0], to show that input order and not
        // component number sets the plan order.
        var plan = await PlanAsync(pedestalId, c[1], c[0]);

        Assert.Equal(["B1#2", "B1#1"], plan.ComponentCodeArr);
        var pedestal = await PedestalAsync();
        // The pedestal's ComponentId holds the plan id, not a component id, and its code lists the
        // component numbers in plan order.
        Assert.Equal((PrefabricationYardPedestalState.ComponentPlan, plan.Id, "B1#2,B1#1"), (pedestal.State, pedestal.ComponentId, pedestal.ComponentCode));
        var planned = (await RowsAsync<ProductionComponent>()).OrderBy(x => x.No).ToList();
        // Each component takes Type "YL" from the pedestal's production type, along with the plan
        // id, pedestal id and plan time.
        Assert.All(planned, x => Assert.Equal((true, "YL", plan.Id, pedestalId, Tomorrow), (x.IsPlan, x.Type, x.LinePlanId, x.PedestalId, x.PlanTime)));
        // Sorted by number, B1#1 was second in the input and gets index 1, while B1#2 was first
        // and gets index 0.
        Assert.Equal((1, 0), (planned[0].LinePlanIndex, planned[1].LinePlanIndex));

        Assert.Equal("T1", (await CallAsync<IProductionLinePlanAppService, ProductionLinePlanDto>(s => s.GetAsync(plan.Id))).PedestalName);
        // Filtering by one component id, given as text, finds the plan that contains it.
        var list = await CallAsync<IProductionLinePlanAppService, PagedResultDto<ProductionLinePlanDto>>(s => s.GetListAsync(new() { ComponentIdArr = c[0].ToString() }));
        Assert.Equal("T1", Assert.Single(list.Items).PedestalName);
        var read = await CallAsync<IProductionLinePlanAppService, List<ProductionComponentDto>>(s => s.GetComponentListAsync(plan.Id));
        Assert.Equal("B1#2,B1#1", string.Join(",", read.Select(x => x.No)));
    }

    [Fact]
    public async Task A_missing_input_or_a_planned_or_stored_component_refuses_the_whole_plan()
    {
        var (pedestalId, c) = await SeedAsync(3);
        // After these two calls c[0] is planned and c[2] is in storage. c[1] stays free and is the
        // valid id in each refused call.
        await PlanAsync(pedestalId, c[0]);
        await UpdateAsync<ProductionComponent>(c[2], x => x.IsInStorage = true);

        // A request with no components is refused, and so is one with no pedestal.
        await Assert.ThrowsAsync<UserFriendlyException>(() => PlanAsync(pedestalId));
        await Assert.ThrowsAsync<UserFriendlyException>(() => PlanAsync(null, c[1]));
        // The message names the already planned component, B1#1, even though c[1] in the same
        // request is valid.
        Assert.Contains("B1#1", (await Assert.ThrowsAsync<UserFriendlyException>(() => PlanAsync(pedestalId, c[1], c[0]))).Message);
        Assert.Contains("B1#3", (await Assert.ThrowsAsync<UserFriendlyException>(() => PlanAsync(pedestalId, c[1], c[2]))).Message);

        // Only the first plan exists, no refused call planned c[1], and the pedestal still shows
        // only B1#1, so a refusal saves nothing.
        Assert.Single(await RowsAsync<ProductionLinePlan>());
        Assert.False((await RowsAsync<ProductionComponent>(x => x.Id == c[1])).Single().IsPlan);
        Assert.Equal("B1#1", (await PedestalAsync()).ComponentCode);
    }

    [Fact]
    public async Task Deleting_a_plan_removes_pouring_order_and_binding_inspection_resets_components_and_frees_the_pedestal()
    {
        var (pedestalId, c) = await SeedAsync(2);
        var plan = await PlanAsync(pedestalId, c[0], c[1]);
        // One component gets a pouring order and the other an inspection binding, so the delete
        // must clean up each kind.
        await SeedAsync(new ProductionPouringOrderRecord { ComponentId = c[0], Code = "JZL", PouringTime = DateTime.Today, CurrentStep = ProductionPouringOrderStep.TaskOrder });
        await SeedAsync(new ProductionInspectionBinding { ComponentId = c[1], RecordTime = DateTime.Today, State = ProductionInspectionState.Qualified });

        await CallAsync<IProductionLinePlanAppService>(s => s.DeleteAsync(plan.Id));

        // Both rows are soft-deleted; they are visible here only because RowsAsync turns the
        // filter off.
        Assert.True((await RowsAsync<ProductionPouringOrderRecord>()).Single().IsDeleted);
        Assert.True((await RowsAsync<ProductionInspectionBinding>()).Single().IsDeleted);
        // On both components the plan, pouring order and binding flags are reset and the plan and
        // pedestal links are cleared.
        Assert.All(await RowsAsync<ProductionComponent>(), x => Assert.Equal((false, false, false, null, null), (x.IsPlan, x.IsPouringOrder, x.IsBindingEnd, x.LinePlanId, x.PedestalId)));
        var pedestal = await PedestalAsync();
        // A freed pedestal has an empty code string rather than null, while its ComponentId is
        // null.
        Assert.Equal((PrefabricationYardPedestalState.Free, null, ""), (pedestal.State, pedestal.ComponentId, pedestal.ComponentCode));
    }

    [Fact]
    public async Task A_plan_updated_to_no_components_reads_back_empty_and_its_delete_frees_the_pedestal()
    {
        var (pedestalId, c) = await SeedAsync(1);
        var plan = await PlanAsync(pedestalId, c[0]);

        // An empty id string removes every component from the plan, and the returned
        // ComponentIdArr is then empty.
        var updated = await CallAsync<IProductionLinePlanAppService, ProductionLinePlanDto>(s => s.UpdateAsync(plan.Id, new() { PedestalId = pedestalId, PlanTime = Tomorrow, ComponentIdArr = "" }));
        Assert.Empty(updated.ComponentIdArr);

        // The delete must free the pedestal even though the plan has no components left.
        await CallAsync<IProductionLinePlanAppService>(s => s.DeleteAsync(plan.Id));
        Assert.Equal(PrefabricationYardPedestalState.Free, (await PedestalAsync()).State);
    }
}
