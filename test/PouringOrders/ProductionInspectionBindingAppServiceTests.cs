/*
 * Tests the binding-inspection application service against the shared test host. Components are
 * seeded with binding already marked, inspections are recorded through the service, and the
 * component is re-read in a fresh unit of work to check what the service wrote back onto it. Every
 * helper runs in its own completed unit of work, so each read sees committed state. The tests
 * cover create, update and delete mirroring, the joined info list with its filters and paging, and
 * the default DTO whose position depends on a setting.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Inspections.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Inspections;

public class ProductionInspectionBindingAppServiceTests : ProductionTestBase
{
    private Task<ProductionComponent> SeedComponentAsync(string no, Guid projectId, Guid? unitId = null, string straddle = "S1", Guid? pedestalId = null) =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().InsertAsync(new ProductionComponent(Guid.NewGuid())
        {
            ProjectId = projectId, UnitProjectId = unitId, No = no, NoOrder = no, BeamOrder = "B1", StraddleType = straddle, Type = "T", PlanPedestalId = pedestalId,
            IsBinding = true, BindingTime = DateTime.Today, BindingUserId = AdminId
        }));

    private Task<ProductionInspectionBindingDto> InspectAsync(Guid componentId, ProductionInspectionState state, int daysAgo) =>
        Call(s => s.CreateAsync(new CreateProductionInspectionBindingDto
        {
            ComponentId = componentId, RecordTime = DateTime.Today.AddDays(-daysAgo), Position = "P", State = state, Remark = ""
        }));

    /// <summary>
    /// Fixes the service type so that callers only supply the member call.
    /// </summary>
    private Task<T> Call<T>(Func<IProductionInspectionBindingAppService, Task<T>> call) => CallAsync(call);

    private Task<ProductionComponent> GetComponentAsync(Guid id) =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().GetAsync(id));

    [Fact]
    public async Task Crud_mirrors_qualified_failed_and_deleted_onto_the_component()
    {
        // The project id is random, so no ProjectInfo row exists for it.
        var component = await SeedComponentAsync("B1#1", Guid.NewGuid());

        var created = await InspectAsync(component.Id, ProductionInspectionState.Qualified, 2);
        var qualified = await GetComponentAsync(component.Id);
        // A Qualified inspection is expected to end binding, using the inspection's RecordTime
        // rather than the current time, with the signed-in admin as user.
        Assert.Equal((true, DateTime.Today.AddDays(-2), AdminId), (qualified.IsBindingEnd, qualified.BindingEndTime, qualified.BindingEndUserId!.Value));

        await CallAsync<IProductionInspectionBindingAppService>(s => s.DeleteAsync(created.Id));
        var deleted = await GetComponentAsync(component.Id);
        // Deleting the inspection clears only the end fields and keeps IsBinding true.
        Assert.Equal((false, null, null, true), (deleted.IsBindingEnd, deleted.BindingEndTime, deleted.BindingEndUserId, deleted.IsBinding));

        var second = await InspectAsync(component.Id, ProductionInspectionState.Qualified, 1);
        await CallAsync<IProductionInspectionBindingAppService>(s => s.UpdateAsync(second.Id,
            new UpdateProductionInspectionBindingDto { RecordTime = DateTime.Today, Position = "Q", State = ProductionInspectionState.QualityNormal, Remark = "bent" }));
        var failed = await GetComponentAsync(component.Id);
        // Updating to QualityNormal is expected to clear both the binding start fields and the end
        // fields.
        Assert.Equal((false, null, null, false, null), (failed.IsBinding, failed.BindingTime, failed.BindingUserId, failed.IsBindingEnd, failed.BindingEndTime));
        Assert.Equal("bent", (await Call(s => s.GetAsync(second.Id))).Remark);
    }

    [Fact]
    public async Task Info_list_applies_component_filters_newest_first_with_names_and_a_matching_total()
    {
        // Real project and unit rows are inserted so that the list can join their names.
        var (projectId, unitId) = await WithUnitOfWorkAsync(async sp => (
            (await sp.GetRequiredService<IProjectInfoRepository>().InsertAsync(new ProjectInfo { Name = "Bridge 7", ShortName = "B7", SysNo = "Production" })).Id,
            (await sp.GetRequiredService<IUnitProjectRepository>().InsertAsync(new UnitProject { Name = "Span 1", SysNo = "Production" })).Id));
        // a and b share the project and differ in StraddleType. c is in an unknown project but has
        // a's StraddleType.
        var a = await SeedComponentAsync("B1#1", projectId, unitId, "S-12");
        var b = await SeedComponentAsync("B1#2", projectId, unitId, "S-13");
        var c = await SeedComponentAsync("B1#3", Guid.NewGuid(), unitId, "S-12");
        // a gets two inspections, 3 days and 0 days ago. The project filter therefore covers three
        // rows: a twice and b once.
        await InspectAsync(a.Id, ProductionInspectionState.Qualified, 3);
        await InspectAsync(b.Id, ProductionInspectionState.Qualified, 1);
        await InspectAsync(c.Id, ProductionInspectionState.Qualified, 2);
        await InspectAsync(a.Id, ProductionInspectionState.Qualified, 0);
        Task<PagedResultDto<ProductionInspectionBindingInfoDto>> ListAsync(ProductionInspectionBindingGetListInput input) =>
            Call(s => s.GetInfoListAsync(input));

        // Two of three rows are requested. Newest first, these are a's (today) and b's (1 day
        // ago). TotalCount still reports all 3.
        var page = await ListAsync(new() { ProjectId = projectId, MaxResultCount = 2 });
        Assert.Equal(3, page.TotalCount);
        Assert.Equal([DateTime.Today, DateTime.Today.AddDays(-1)], page.Items.Select(x => x.RecordTime));
        // IsBindingEnd comes from the component, which the Qualified inspections have ended.
        Assert.Equal(("B1#1", "Bridge 7", "Span 1", true), (page.Items[0].No, page.Items[0].ProjectName, page.Items[0].UnitProjectName, page.Items[0].IsBindingEnd));
        // "12" matches "S-12" of a and c: a's two rows plus c's one make 3, so StraddleType is
        // matched as a substring.
        Assert.Equal(3, (await ListAsync(new() { StraddleType = "12" })).TotalCount);
        // Only "B1#1" contains "#1", which gives a's two inspections.
        Assert.Equal(2, (await ListAsync(new() { No = "#1", BeamOrder = "B1", Type = "T" })).TotalCount);
        Assert.Equal(2, (await ListAsync(new() { ComponentId = a.Id })).TotalCount);
        // The filters are combined: a's straddle is "S-12", so adding "13" leaves nothing.
        Assert.Equal(0, (await ListAsync(new() { ComponentId = a.Id, StraddleType = "13" })).TotalCount);
        // c's project has no row, and the joined name comes back as an empty string rather than
        // null.
        Assert.Equal("", (await ListAsync(new() { ComponentId = c.Id })).Items.Single().ProjectName);
    }

    [Fact]
    public async Task Default_takes_the_planned_pedestal_name_only_when_set_to_pour_order()
    {
        // Adds the pedestal whose name should become the default position.
        var pedestalId = await WithUnitOfWorkAsync(async sp => (await sp.GetRequiredService<IPrefabricationYardPedestalRepository>().InsertAsync(new PrefabricationYardPedestal { Name = "T-04", Name2 = "" })).Id);
        var planned = await SeedComponentAsync("B1#1", Guid.NewGuid(), pedestalId: pedestalId);
        var unplanned = await SeedComponentAsync("B1#2", Guid.NewGuid());
        Task<ProductionInspectionBindingDto> DefaultAsync(Guid id) => Call(s => s.GetDefaultAsync(id));

        // Without the setting, the position stays empty even though a planned pedestal exists.
        Assert.Equal("", (await DefaultAsync(planned.Id)).Position);
        // The configuration is changed after start-up, so the test expects the service to read
        // this setting on each call.
        Configuration["Settings:Production.InspectionPositionFrom"] = "1";
        var def = await DefaultAsync(planned.Id);
        // The default also starts at QualityNormal and echoes the requested component id.
        Assert.Equal(("T-04", ProductionInspectionState.QualityNormal, planned.Id), (def.Position, def.State, def.ComponentId));
        // A component with no planned pedestal still gets an empty position when the setting is
        // on.
        Assert.Equal("", (await DefaultAsync(unplanned.Id)).Position);
    }
}
