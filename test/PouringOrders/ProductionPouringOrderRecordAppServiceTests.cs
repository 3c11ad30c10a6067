/*
 * Tests the pouring-order record service. It covers creating an order from a component and the
 * check workflow from Pouring through Quality and Security to Over, with the component's step
 * mirrored. It also covers the list queries, the defaults drawn from settings, and the
 * step-dependent delete rule. The project row is seeded lazily into a field on the first seed, so
 * components seeded later in the same test share it. Each service call runs in its own unit of
 * work, so a refused call is rolled back on its own.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.PouringOrders.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.PouringOrders;

public class ProductionPouringOrderRecordAppServiceTests : ProductionTestBase
{
    /// <summary>
    /// Stays Guid.Empty until the first seed inserts the "Bridge 7" project. Every later
    /// default-project component reuses it.
    /// </summary>
    private Guid _projectId;

    /// <summary>
    /// Passing projectId puts the component in a project with no ProjectInfo row. Unit and part ids
    /// are always new random values.
    /// </summary>
    private async Task<ProductionComponent> SeedComponentAsync(string no, Guid? projectId = null) =>
        await WithUnitOfWorkAsync(async sp =>
        {
            if (_projectId == Guid.Empty)
                _projectId = (await sp.GetRequiredService<IProjectInfoRepository>().InsertAsync(new ProjectInfo { Name = "Bridge 7", ShortName = "B7", SysNo = "Production" })).Id;
            return await sp.GetRequiredService<IProductionComponentRepository>().InsertAsync(new ProductionComponent(Guid.NewGuid())
            {
                ProjectId = projectId ?? _projectId, UnitProjectId = Guid.NewGuid(), PartProjectId = Guid.NewGuid(),
                No = no, NoOrder = no, BeamOrder = "B1", StraddleType = "S1", Type = "T", Length = 30
            });
        });

    /// <summary>
    /// Every order defaults to code "JZL-1" and grade "C50", dated today.
    /// </summary>
    private Task<ProductionPouringOrderRecordDto> CreateOrderAsync(Guid componentId, string code = "JZL-1") =>
        Call(s => s.CreateAsync(new CreateProductionPouringOrderRecordDto
        {
            ComponentId = componentId, Code = code, PouringTime = DateTime.Today, BetLev = "C50"
        }));

    private Task<ProductionPouringOrderRecordDto> UpdateAsync(Guid id, ProductionPouringOrderCheckState state, string code = "JZL-1") =>
        Call(s => s.UpdateAsync(id, new UpdateProductionPouringOrderRecordDto
        {
            Code = code, PouringTime = DateTime.Today.AddDays(1), BetLev = "C50", State = state
        }));

    private Task<T> Call<T>(Func<IProductionPouringOrderRecordAppService, Task<T>> call) => CallAsync(call);

    /// <summary>
    /// Overload for members that return no value.
    /// </summary>
    private Task Call(Func<IProductionPouringOrderRecordAppService, Task> call) => CallAsync(call);

    private Task<ProductionComponent> GetComponentAsync(Guid id) =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().GetAsync(id));

    [Fact]
    public async Task Create_copies_project_ids_sets_step_writes_check_record_and_marks_component()
    {
        var component = await SeedComponentAsync("B1#1");

        var order = await CreateOrderAsync(component.Id);

        // Creation copies the component's project, unit and part ids onto the order.
        Assert.Equal((component.ProjectId, component.UnitProjectId, component.PartProjectId), (order.ProjectId, order.UnitProjectId, order.PartProjectId));
        Assert.Equal((ProductionPouringOrderCheckState.Receiving, ProductionPouringOrderStep.Pouring), (order.State, order.CurrentStep));
        Assert.Equal(("B1#1", "Bridge 7"), (order.ComponentNo, order.ProjectName));
        // Creation also writes exactly one check record, for the admin at the Quality step.
        var checks = await Call(s => s.GetCheckRecordListAsync(order.Id));
        var check = Assert.Single(checks.Items);
        Assert.Equal((AdminId, ProductionPouringOrderStep.Quality), (check.UserId, check.Step));
        var marked = await GetComponentAsync(component.Id);
        Assert.Equal((true, DateTime.Today, ProductionPouringOrderStep.Pouring), (marked.IsPouringOrder, marked.PouringOrderTime, marked.PouringOrderStep));

        // A second order for the same component is refused with error code 100001, and the
        // component's No is carried in Data.
        var refused = await Assert.ThrowsAsync<UserFriendlyException>(() => CreateOrderAsync(component.Id, "JZL-2"));
        Assert.Equal("Ics.Production:100001", refused.Code);
        Assert.Equal("B1#1", refused.Data["No"]);
    }

    [Fact]
    public async Task Quality_and_security_checks_move_the_step_only_from_their_own_step()
    {
        var component = await SeedComponentAsync("B1#2");
        var order = await CreateOrderAsync(component.Id);
        var quality = new ProductionPouringOrderRecordQualityCheckInputDto { QualityState = ProductionPouringOrderCheckState.Agree, QualityTime = DateTime.Today };
        var security = new ProductionPouringOrderRecordSecurityCheckInputDto { State = ProductionPouringOrderCheckState.Agree, Time = DateTime.Today, Slump = "180", Onsite = "ok", SecurityUserName = "s", Recipe = "R1" };

        // Anonymous callers are refused both checks with an authorization exception.
        await AnonymousRefusedAsync<IProductionPouringOrderRecordAppService>(s => s.CheckAsync(order.Id, quality));
        await AnonymousRefusedAsync<IProductionPouringOrderRecordAppService>(s => s.CheckAsync(order.Id, security));
        // At the Pouring step (state Receiving) neither check is taken.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call(s => s.CheckAsync(order.Id, quality)));
        Assert.Equal(ProductionPouringOrderStep.Quality, (await UpdateAsync(order.Id, ProductionPouringOrderCheckState.Agree)).CurrentStep);
        // At Quality, the security check is refused.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call(s => s.CheckAsync(order.Id, security)));

        // A refused quality check sends the order back to Pouring.
        var refused = await Call(s => s.CheckAsync(order.Id,
            new ProductionPouringOrderRecordQualityCheckInputDto { QualityState = ProductionPouringOrderCheckState.NotAgree, QualityTime = DateTime.Today }));
        Assert.Equal(ProductionPouringOrderStep.Pouring, refused.CurrentStep);
        await UpdateAsync(order.Id, ProductionPouringOrderCheckState.Agree);
        await Call(s => s.UpdateSecurityAsync(order.Id, ProductionPouringOrderCheckState.NotAgree, DateTime.Today, "1", "r"));

        var agreed = await Call(s => s.CheckAsync(order.Id, quality));
        Assert.Equal(ProductionPouringOrderStep.Security, agreed.CurrentStep);
        Assert.Equal(ProductionPouringOrderCheckState.Undone, agreed.SecurityState);
        // "Administrator" is the name of the seeded admin.
        Assert.Equal((AdminId, "Administrator"), (agreed.QualityUserId!.Value, agreed.QualityUserName));
        // Once at Security, both the update and the quality check are refused.
        await Assert.ThrowsAsync<UserFriendlyException>(() => UpdateAsync(order.Id, ProductionPouringOrderCheckState.Agree));
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call(s => s.CheckAsync(order.Id, quality)));

        var over = await Call(s => s.CheckAsync(order.Id, security));
        Assert.Equal(ProductionPouringOrderStep.Over, over.CurrentStep);
        Assert.Equal(("180", "R1", AdminId), (over.Slump, over.Recipe, over.SecurityUserId!.Value));
        // Reaching Over is mirrored onto the component's PouringOrderStep.
        Assert.Equal(ProductionPouringOrderStep.Over, (await GetComponentAsync(component.Id)).PouringOrderStep);
    }

    [Fact]
    public async Task Update_quality_and_security_directly_set_steps_and_clear_a_refused_security()
    {
        var order = await CreateOrderAsync((await SeedComponentAsync("B1#3")).Id);
        await AnonymousRefusedAsync<IProductionPouringOrderRecordAppService>(s => s.UpdateQualityAsync(order.Id, ProductionPouringOrderCheckState.Agree, DateTime.Today, null));
        await AnonymousRefusedAsync<IProductionPouringOrderRecordAppService>(s => s.UpdateSecurityAsync(order.Id, ProductionPouringOrderCheckState.Agree, DateTime.Today, "160", "fine"));

        // UpdateQualityAsync applies straight from Pouring, advances to Security and stores a null
        // remark as "".
        var quality = await Call(s => s.UpdateQualityAsync(order.Id, ProductionPouringOrderCheckState.Agree, DateTime.Today, null));
        Assert.Equal((ProductionPouringOrderStep.Security, "", AdminId), (quality.CurrentStep, quality.QualityRemark, quality.QualityUserId!.Value));
        var agreed = await Call(s => s.UpdateSecurityAsync(order.Id, ProductionPouringOrderCheckState.Agree, DateTime.Today, "160", "fine"));
        Assert.Equal((ProductionPouringOrderStep.Over, "160", "Administrator"), (agreed.CurrentStep, agreed.Slump, agreed.SecurityUserName));
        // Refusing security from Over sends the order back to Quality and clears slump, user and
        // time.
        var refused = await Call(s => s.UpdateSecurityAsync(order.Id, ProductionPouringOrderCheckState.NotAgree, DateTime.Today, "160", "bad"));
        Assert.Equal((ProductionPouringOrderStep.Quality, "", null, null), (refused.CurrentStep, refused.Slump, refused.SecurityUserId, refused.SecurityTime));
    }

    [Fact]
    public async Task Get_list_filters_and_in_security_queue_follow_the_quality_feature()
    {
        var other = Guid.NewGuid();
        var a = await CreateOrderAsync((await SeedComponentAsync("B1#4")).Id, "A");
        var b = await CreateOrderAsync((await SeedComponentAsync("B1#5")).Id, "B");
        var c = await CreateOrderAsync((await SeedComponentAsync("B1#6", other)).Id, "C");
        // b is updated to State Agree, which leaves it at Quality. a's quality is agreed, which
        // moves it to Security. c is in another project.
        await UpdateAsync(b.Id, ProductionPouringOrderCheckState.Agree, "B");
        await Call(s => s.UpdateQualityAsync(a.Id, ProductionPouringOrderCheckState.Agree, DateTime.Today, "q"));
        Task<List<string>> CodesAsync(ProductionPouringOrderRecordGetListInput input) =>
            Call(async s => (await s.GetListAsync(input)).Items.Select(x => x.Code).OrderBy(x => x).ToList());

        Assert.Equal(["A", "B"], await CodesAsync(new() { ProjectId = _projectId }));
        Assert.Equal(["B"], await CodesAsync(new() { State = ProductionPouringOrderCheckState.Agree }));
        Assert.Equal(["A"], await CodesAsync(new() { QualityState = ProductionPouringOrderCheckState.Agree }));
        Assert.Equal(["B"], await CodesAsync(new() { QueryType = ProductionPouringOrderQueryType.InSecurity }));
        Configuration["Features:Ics.Production.EnablePouringOrderQuality"] = "true";
        Assert.Equal(["A"], await CodesAsync(new() { QueryType = ProductionPouringOrderQueryType.InSecurity }));
        var listed = await Call(async s => (await s.GetListAsync(new() { QualityState = ProductionPouringOrderCheckState.Agree })).Items.Single());
        Assert.Equal("Administrator", listed.QualityUserName);
    }

    [Fact]
    public async Task Component_list_joins_components_sorts_pages_and_names_projects()
    {
        // Components are seeded out of order so that the sort is visible. Each order's code is "C"
        // followed by the component no.
        foreach (var no in new[] { "B1#9", "B1#7", "B1#8" })
            await CreateOrderAsync((await SeedComponentAsync(no)).Id, "C" + no);

        // "No desc" gives B1#9, B1#8, B1#7. Skipping 1 and taking 1 leaves B1#8.
        var page = await Call(s => s.GetComponentListAsync(
            new ProductionPouringOrderRecordGetListInput { ProjectId = _projectId, Sorting = "No desc", SkipCount = 1, MaxResultCount = 1 }));

        Assert.Equal(3, page.TotalCount);
        var row = Assert.Single(page.Items);
        Assert.Equal(("B1#8", "CB1#8", "Bridge 7", "S1"), (row.No, row.Code, row.ProjectName, row.StraddleType));
        // Without paging input, all three rows come back.
        Assert.Equal(3, (await Call(s => s.GetComponentListAsync(new ProductionPouringOrderRecordGetListInput { ProjectId = _projectId }))).Items.Count);
    }

    [Fact]
    public async Task Default_by_component_and_delete_follow_settings_and_steps()
    {
        var component = await SeedComponentAsync("B1#10");
        // Before any order exists, the lookup by component returns null.
        Assert.Null(await Call(s => s.GetByComponentIdAsync(component.Id)));
        Configuration["Settings:Production.DefConsPos"] = "1";
        Configuration["Settings:Production.DefRecipe"] = "R9";

        var def = await Call(s => s.GetDefaultAsync(component.Id));
        // The code is the date-stamped number 1. With DefConsPos "1" the position is the component
        // no, and the recipe comes from DefRecipe.
        Assert.Equal(($"JZL-{DateTime.Now:yyyyMMdd}-1", "B1#10", "C50", "R9", "Bridge 7", DateTime.Today), (def.Code, def.ConsPos, def.BetLev, def.Recipe, def.ProjectName, def.PouringTime));

        var order = await CreateOrderAsync(component.Id, def.Code);
        Assert.Equal(order.Id, (await Call(s => s.GetByComponentIdAsync(component.Id))).Id);
        // Once one order exists, the next default number becomes 2.
        Assert.EndsWith("-2", (await Call(s => s.GetDefaultAsync(component.Id))).Code);

        // Past TaskOrder the delete is refused and rolled back.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Call(s => s.DeleteAsync(order.Id)));
        // The refused delete leaves both the order and the component's mark in place.
        Assert.NotNull(await Call(s => s.GetAsync(order.Id)));
        Assert.True((await GetComponentAsync(component.Id)).IsPouringOrder);

        // Forces CurrentStep to TaskOrder through the repository. The change is saved when the
        // base class completes the unit of work.
        await WithUnitOfWorkAsync(async sp =>
        {
            var repo = sp.GetRequiredService<IProductionPouringOrderRecordRepository>();
            (await repo.GetAsync(order.Id)).CurrentStep = ProductionPouringOrderStep.TaskOrder;
        });
        // At TaskOrder the delete succeeds and resets the component to not ordered, with no time
        // and step NotBinded.
        await Call(s => s.DeleteAsync(order.Id));
        var cleared = await GetComponentAsync(component.Id);
        Assert.Equal((false, null, ProductionPouringOrderStep.NotBinded), (cleared.IsPouringOrder, cleared.PouringOrderTime, cleared.PouringOrderStep));
        Assert.Null(await Call(s => s.GetByComponentIdAsync(component.Id)));
    }
}
