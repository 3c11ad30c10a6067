/*
 * Drives the area type and area services end to end. Three types are created and one is updated,
 * and the type list is filtered by name, code and color. Two areas are created and one is moved to
 * another type, and the area reads are checked for the type's name, code, color and image. The
 * test ends with the delete of an area and a type, and a call with no user.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Infos.Dtos;

namespace Zalvotia.Ics.Production.Infos;

public class ProductionAreaAppServiceTests : ProductionTestBase
{
    [Fact]
    public async Task Areas_and_area_types_crud_filter_and_list_all_with_the_type()
    {
        // The image path is derived from the code, so type "PL" gets "/PL.png", which the area
        // read further down expects.
        static CreateUpdateProductionAreaTypeDto TypeInput(string name, string code, string color) => new() { Name = name, Code = code, Color = color, ImgUrl = $"/{code}.png", Remark = "" };
        Task<ProductionAreaTypeDto> Type(string name, string code, string color) => CallAsync<IProductionAreaTypeAppService, ProductionAreaTypeDto>(s => s.CreateAsync(TypeInput(name, code, color)));
        // Codes are sorted before joining, so the assertions do not depend on the order the
        // service returns.
        async Task<string> Types(ProductionAreaTypeGetListInput input) => string.Join(",",
            (await CallAsync<IProductionAreaTypeAppService, PagedResultDto<ProductionAreaTypeDto>>(s => s.GetListAsync(input))).Items.Select(t => t.Code).Order());
        Task<ListResultDto<ProductionAreaDto>> AllAreas() => CallAsync<IProductionAreaAppService, ListResultDto<ProductionAreaDto>>(s => s.GetAllListAsync());
        var store = await Type("Storage yard", "ST", "blue");
        var pour = await Type("Pouring line", "PL", "red");
        await Type("Steam room", "SR", "");
        // Only the color changes, from red to green; both the color filter and the area read below
        // see the new value.
        await CallAsync<IProductionAreaTypeAppService>(s => s.UpdateAsync(pour.Id, TypeInput("Pouring line", "PL", "green")));

        // The name filter "a" matches "Storage yard" and "Steam room" but not "Pouring line",
        // which has no letter a.
        Assert.Equal("SR,ST", await Types(new() { Name = "a" }));
        Assert.Equal("SR,ST", await Types(new() { Code = "S" }));
        Assert.Equal("PL", await Types(new() { Color = "green" }));
        // An empty color selects the one type stored with an empty color, so an empty string is a
        // value to match. The unset filter at the end, by contrast, returns every type.
        Assert.Equal("SR", await Types(new() { Color = "" }));
        Assert.Equal(3, (await CallAsync<IProductionAreaTypeAppService, ListResultDto<ProductionAreaTypeDto>>(s => s.GetAllListAsync())).Items.Count);

        var a1 = await CallAsync<IProductionAreaAppService, ProductionAreaDto>(s => s.CreateAsync(new() { Name = "North storage", AreaTypeId = store.Id }));
        // Both areas start on the storage type. The update below moves this one to the pouring
        // type, so the two areas later read back with different types.
        var a2 = await CallAsync<IProductionAreaAppService, ProductionAreaDto>(s => s.CreateAsync(new() { Name = "Line 1", AreaTypeId = store.Id }));
        await CallAsync<IProductionAreaAppService>(s => s.UpdateAsync(a2.Id, new() { Name = "Line 1", AreaTypeId = pour.Id }));
        // Only "North storage" contains "storage", and its type name comes from the storage type
        // it was created with.
        var named = await CallAsync<IProductionAreaAppService, PagedResultDto<ProductionAreaDto>>(s => s.GetListAsync(new() { Name = "storage" }));
        Assert.Equal(("North storage", "Storage yard"), (Assert.Single(named.Items).Name, named.Items[0].AreaTypeName));
        var line = (await AllAreas()).Items.Single(a => a.Id == a2.Id);
        // Every type field on the area follows the type's current row: green is the color set by
        // the update, not the red the type was created with.
        Assert.Equal(("Pouring line", "PL", "green", "/PL.png"), (line.AreaTypeName, line.AreaTypeCode, line.Color, line.ImgUrl));

        await CallAsync<IProductionAreaAppService>(s => s.DeleteAsync(a1.Id));
        // The area is deleted before its type, and the single area left is the one on the pouring
        // type.
        await CallAsync<IProductionAreaTypeAppService>(s => s.DeleteAsync(store.Id));
        Assert.Single((await AllAreas()).Items);
        await AnonymousRefusedAsync<IProductionAreaAppService>(s => s.GetAllListAsync());
        Assert.Equal("PL,SR", await Types(new()));
    }
}
