/*
 * Tests the production order service. Orders created for two parts carry their project, unit and
 * part names, and an update changes code and state but keeps the part. Each list filter narrows
 * the result. Deleting an order soft-deletes the order and its own detail lines, and leaves
 * another order's lines untouched.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Orders.Dtos;

namespace Zalvotia.Ics.Production.Orders;

public class ProductionOrderAppServiceTests : OrdersTestBase
{
    private Task<ProductionOrderDto> CreateAsync(Part p, string code, int state)
        => CallAsync<IProductionOrderAppService, ProductionOrderDto>(s => s.CreateAsync(new CreateProductionOrderDto
            { ProjectId = p.ProjectId, UnitProjectId = p.UnitId, PartProjectId = p.PartId, Code = code, State = state }));

    private Task<PagedResultDto<ProductionOrderDto>> ListAsync(ProductionOrderGetListInput input)
        => CallAsync<IProductionOrderAppService, PagedResultDto<ProductionOrderDto>>(s => s.GetListAsync(input));

    /// <summary>
    /// Codes are sorted, so the list order does not matter.
    /// </summary>
    private async Task<string> CodesAsync(ProductionOrderGetListInput input) => string.Join(",", (await ListAsync(input)).Items.Select(o => o.Code).Order());

    [Fact]
    public async Task Crud_carries_names_and_each_filter_narrows_the_list()
    {
        var p = await SeedPartAsync("P1");
        var q = await SeedPartAsync("P2");
        var a = await CreateAsync(p, "ORD-1", 0);
        await CreateAsync(p, "ORD-2", 1);
        await CreateAsync(q, "X-12", 1);
        Assert.Equal(("P1", "P1-U", "P1-P"), (a.ProjectName, a.UnitProjectName, a.PartProjectName));

        // The update DTO has only code and state, so the part and its names stay as created.
        await CallAsync<IProductionOrderAppService>(s => s.UpdateAsync(a.Id, new UpdateProductionOrderDto { Code = "ORD-1a", State = 2 }));
        var read = await CallAsync<IProductionOrderAppService, ProductionOrderDto>(s => s.GetAsync(a.Id));
        Assert.Equal(("ORD-1a", 2, "P1-P"), (read.Code, read.State, read.PartProjectName));

        // The unfiltered list still carries names for the order on the other part.
        Assert.Equal("P2-U", (await ListAsync(new())).Items.Single(o => o.Code == "X-12").UnitProjectName);
        Assert.Equal("ORD-1a,ORD-2", await CodesAsync(new() { ProjectId = p.ProjectId }));
        Assert.Equal("X-12", await CodesAsync(new() { UnitProjectId = q.UnitId }));
        Assert.Equal("ORD-1a,ORD-2", await CodesAsync(new() { PartProjectId = p.PartId }));
        // The code filter matches by substring: "1" is in "ORD-1a" and "X-12" but not in "ORD-2".
        Assert.Equal("ORD-1a,X-12", await CodesAsync(new() { Code = "1" }));
        // State 1 leaves out ORD-1a, whose state the update set to 2.
        Assert.Equal("ORD-2,X-12", await CodesAsync(new() { State = 1 }));
    }

    [Fact]
    public async Task Deleting_an_order_soft_deletes_its_lines_only()
    {
        var p = await SeedPartAsync("P1");
        var a = await SeedOrderAsync(p, "A");
        var b = await SeedOrderAsync(p, "B");
        var type = await SeedAsync(NewType(p, "B1"));
        // Order a appears twice, so it gets two lines and b gets one.
        foreach (var order in new[] { a, a, b })
        {
            await SeedAsync(new ProductionOrderDetail { OrderId = order.Id, TypeInfoId = type.Id, BeamOrder = "B1", Count = 1 });
        }

        await CallAsync<IProductionOrderAppService>(s => s.DeleteAsync(a.Id));

        var lines = await RowsAsync<ProductionOrderDetail>();
        // Labels are sorted so the result is fixed: both lines of a are deleted and the line of b
        // is not.
        Assert.Equal("A:True,A:True,B:False", string.Join(",", lines.Select(l => $"{(l.OrderId == a.Id ? "A" : "B")}:{l.IsDeleted}").Order()));
        // The order row itself is soft-deleted as well.
        Assert.True((await RowsAsync<ProductionOrder>(o => o.Id == a.Id)).Single().IsDeleted);
    }
}
