/*
 * Tests the component type service. Creation returns the project, unit and part names, the full
 * list for a part is sorted by beam order and leaves out other parts, and the paged list filters
 * by straddle type. A second test shows that updating a type copies its straddle type, remark and
 * extra properties to the components built from it. It also shows that one planned component makes
 * the whole update fail with nothing saved.
 */
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Orders;

namespace Zalvotia.Ics.Production.Components;

public class ProductionComponentTypeInfoAppServiceTests : OrdersTestBase
{
    /// <summary>
    /// Every type made here gets straddle type "S", so the straddle filter below can tell types
    /// apart only after an update changes one of them.
    /// </summary>
    private Task<ProductionComponentTypeInfoDto> CreateAsync(Part p, string beamOrder)
        => CallAsync<IProductionComponentTypeInfoAppService, ProductionComponentTypeInfoDto>(s => s.CreateAsync(new CreateProductionComponentTypeInfoDto
            { ProjectId = p.ProjectId, UnitProjectId = p.UnitId, PartProjectId = p.PartId, BeamOrder = beamOrder, StraddleType = "S", Remark = "" }));

    private Task<ListResultDto<ProductionComponentTypeInfoDto>> AllAsync(Part p)
        => CallAsync<IProductionComponentTypeInfoAppService, ListResultDto<ProductionComponentTypeInfoDto>>(s => s.GetAllListAsync(p.PartId));

    /// <summary>
    /// The beam order sent is always "B1". Both tests update only a type whose beam order is
    /// already B1, so its beam order does not change.
    /// </summary>
    private Task UpdateAsync(Guid id, string straddleType, string remark) => CallAsync<IProductionComponentTypeInfoAppService>(
        s => s.UpdateAsync(id, new UpdateProductionComponentTypeInfoDto { BeamOrder = "B1", StraddleType = straddleType, Remark = remark }));

    [Fact]
    public async Task Crud_carries_names_and_the_full_list_is_sorted_by_beam_order()
    {
        var p = await SeedPartAsync("P1");
        var b2 = await CreateAsync(p, "B2");
        var b1 = await CreateAsync(p, "B1");
        // A type on a second part with beam order "A0" would sort first, so its absence from the
        // list shows the full list is limited to the given part.
        await CreateAsync(await SeedPartAsync("P2"), "A0");
        Assert.Equal(("P1", "P1-U", "P1-P"), (b2.ProjectName, b2.UnitProjectName, b2.PartProjectName));

        await UpdateAsync(b1.Id, "S9", "R");
        Assert.Equal("S9", (await CallAsync<IProductionComponentTypeInfoAppService, ProductionComponentTypeInfoDto>(s => s.GetAsync(b1.Id))).StraddleType);
        var all = await AllAsync(p);
        // B2 was created before B1 yet B1 comes first, so the list is ordered by beam order and
        // not by creation.
        Assert.Equal("B1:P1-P,B2:P1-P", string.Join(",", all.Items.Select(t => t.BeamOrder + ":" + t.PartProjectName)));
        var page = await CallAsync<IProductionComponentTypeInfoAppService, PagedResultDto<ProductionComponentTypeInfoDto>>(
            s => s.GetListAsync(new() { PartProjectId = p.PartId, StraddleType = "S" }));
        Assert.Equal("B2", Assert.Single(page.Items).BeamOrder);

        await CallAsync<IProductionComponentTypeInfoAppService>(s => s.DeleteAsync(b2.Id));
        Assert.Single((await AllAsync(p)).Items);
    }

    [Fact]
    public async Task A_change_is_copied_to_the_components_unless_one_is_planned_then_nothing_is_saved()
    {
        var p = await SeedPartAsync("P1");
        var type = await CreateAsync(p, "B1");
        // The detail line with count 2 is what ties components to the type; the asserts below read
        // those components back.
        await SeedAsync(new ProductionOrderDetail { OrderId = (await SeedOrderAsync(p, "O1")).Id, TypeInfoId = type.Id, BeamOrder = "B1", Count = 2 });
        // The extra property is set on the stored type directly, outside the service, to check
        // that the update copies extra properties as well.
        await UpdateAsync<ProductionComponentTypeInfo>(type.Id, t => t.SetProperty("Len", 7));
        await UpdateAsync(type.Id, "S2", "R2");
        var components = await RowsAsync<ProductionComponent>();
        Assert.All(components, c => Assert.Equal(("S2", "R2", 7), (c.StraddleType, c.Remark, c.GetProperty<int>("Len"))));

        await UpdateAsync<ProductionComponent>(components[0].Id, c => c.IsPlan = true);
        // The update would touch a planned component, so the service refuses it with a user-facing
        // error.
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => UpdateAsync(type.Id, "S3", "R3"));

        // The error names the planned component by its number.
        Assert.Contains(components[0].No, error.Message);
        // The type keeps the remark from the previous update and no component takes S3 or R3, so
        // the failed update left nothing behind.
        Assert.Equal("R2", (await RowsAsync<ProductionComponentTypeInfo>()).Single().Remark);
        Assert.All(await RowsAsync<ProductionComponent>(), c => Assert.Equal(("S2", "R2"), (c.StraddleType, c.Remark)));
    }
}
