/*
 * Tests how detail lines drive components. Lines on one beam order share one run of component
 * numbers, even across different orders, and the run's length is the sum of their counts. Lowering
 * a count soft-deletes components from the top of the run. Raising it restores them before
 * numbering new ones, and a deleted line no longer counts.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Data;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Orders.Dtos;

namespace Zalvotia.Ics.Production.Orders;

public class ProductionOrderDetailAppServiceTests : OrdersTestBase
{
    [Fact]
    public async Task Lines_of_one_beam_order_build_components_up_to_their_total_across_orders()
    {
        var p = await SeedPartAsync("P1");
        var (o1, o2) = (await SeedOrderAsync(p, "O1"), await SeedOrderAsync(p, "O2"));
        var type = NewType(p, "B1", "S", "R");
        // Len is an extra property on the type; new components and the line's DTO both carry its
        // value, 12.5.
        type.SetProperty("Len", 12.5);
        await SeedAsync(type);
        Task<ProductionOrderDetailDto> Create(ProductionOrder o, int count) => CallAsync<IProductionOrderDetailAppService, ProductionOrderDetailDto>(s => s.CreateAsync(
            new CreateProductionOrderDetailDto { OrderId = o.Id, TypeInfoId = type.Id, BeamOrder = "B1", Count = count }));
        Task Update(Guid id, int count) => CallAsync<IProductionOrderDetailAppService>(s => s.UpdateAsync(id,
            new UpdateProductionOrderDetailDto { TypeInfoId = type.Id, BeamOrder = "B1", Count = count }));
        async Task<ProductionComponent> No(string no) => (await RowsAsync<ProductionComponent>(c => c.No == no)).Single();

        var line1 = await Create(o1, 2);
        Assert.Equal("B1#1,B1#2", await ComponentNosAsync(type.Id));
        // Order O2 continues the numbering at B1#3 instead of starting again, since the total for
        // B1 is now 2 + 1 = 3.
        await Create(o2, 1);
        Assert.Equal("B1#1,B1#2,B1#3", await ComponentNosAsync(type.Id));
        var first = await No("B1#1");
        Assert.Equal(("S", "R", 12.5), (first.StraddleType, first.Remark, first.GetProperty<double>("Len")));

        // The total drops to 0 + 1 = 1, so B1#1 stays and B1#2 and B1#3 are soft-deleted.
        await Update(line1.Id, 0);
        Assert.Equal("B1#1,-B1#2,-B1#3", await ComponentNosAsync(type.Id));
        var surplus = (await No("B1#3")).Id;
        // The total rises to 3 + 1 = 4: B1#2 and B1#3 come back and only B1#4 is new.
        await Update(line1.Id, 3);
        Assert.Equal("B1#1,B1#2,B1#3,B1#4", await ComponentNosAsync(type.Id));
        // B1#3 keeps its id, which shows the surplus row was restored rather than replaced.
        Assert.Equal(surplus, (await No("B1#3")).Id);

        var list = await CallAsync<IProductionOrderDetailAppService, PagedResultDto<ProductionOrderDetailDto>>(s => s.GetListAsync(new() { OrderId = o1.Id }));
        var dto = Assert.Single(list.Items);
        // The line's DTO shows the straddle type, remark and Len of its type.
        Assert.Equal(("B1", "S", "R", 3, 12.5), (dto.BeamOrder, dto.StraddleType, dto.Remark, dto.Count, dto.GetProperty<double>("Len")));
        Assert.Equal("S", (await CallAsync<IProductionOrderDetailAppService, ProductionOrderDetailDto>(s => s.GetAsync(line1.Id))).StraddleType);

        await CallAsync<IProductionOrderDetailAppService>(s => s.DeleteAsync(line1.Id));
        Assert.True((await RowsAsync<ProductionOrderDetail>(d => d.Id == line1.Id)).Single().IsDeleted);
        // With line1 deleted only O2's count of 1 remains, so B1#2 to B1#4 are soft-deleted.
        Assert.Equal("B1#1,-B1#2,-B1#3,-B1#4", await ComponentNosAsync(type.Id));
    }
}
