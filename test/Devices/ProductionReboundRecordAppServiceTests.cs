/*
 * Exercises the rebound record services end to end. A component is created through
 * IProductionComponentAppService, then a record with its details and images is uploaded through
 * IProductionReboundDataAppService. The stored data is read back through the separate record,
 * detail and image services. All calls go through CallAsync or AnonymousRefusedAsync on the
 * service interfaces. A second test uploads two records and checks how the record list filters
 * select and combine.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Rebounds.Dtos;

namespace Zalvotia.Ics.Production.Rebounds;

public class ProductionReboundRecordAppServiceTests : ProductionTestBase
{
    /// <summary>
    /// Each call uses a fresh random ProjectId, so components made here share no project; only No
    /// differs between calls.
    /// </summary>
    private Task<ProductionComponentDto> CreateComponentAsync(string no) =>
        CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.CreateAsync(
            new CreateProductionComponentDto { ProjectId = Guid.NewGuid(), No = no, BeamOrder = "B1", StraddleType = "", Remark = "", Type = "" }));

    private Task<ProductionReboundRecordDto> UploadAsync(CreateUpdateProductionReboundRecordDto input) =>
        CallAsync<IProductionReboundDataAppService, ProductionReboundRecordDto>(s => s.CreateAsync(input));

    [Fact]
    public async Task Upload_stores_record_details_and_images_and_reads_back_with_component()
    {
        var component = await CreateComponentAsync("B1#1");
        // Taken before the upload, so the InRange check proves ServerTime is stamped during
        // CreateAsync; it cannot be RecordTime, which lies three hours before midnight today and
        // so before this value.
        var before = DateTime.Now;
        var uploaded = await UploadAsync(new CreateUpdateProductionReboundRecordDto
        {
            DeviceNo = "H-1", ComponentId = component.Id, IsQualified = true, RecordTime = DateTime.Today.AddHours(-3),
            Details = { new() { Index = 1, Values = ["31", "32", "33"] }, new() { Index = 2, Values = [] } },
            Images = { new() { Index = 1, Url = "a.jpg" }, new() { Index = 2, Url = "b.jpg" } }
        });
        Assert.InRange(uploaded.ServerTime, before, DateTime.Now);

        // Reading through the record service checks that the component is joined back in, since
        // Component.No comes from the component created above.
        var read = await CallAsync<IProductionReboundRecordAppService, ProductionReboundRecordDto>(s => s.GetAsync(uploaded.Id));
        Assert.Equal("B1#1", read.Component.No);
        Assert.Equal(DateTime.Today.AddHours(-3), read.RecordTime);

        var all = await CallAsync<IProductionReboundRecordDetailAppService, Volo.Abp.Application.Dtos.ListResultDto<ProductionReboundRecordDetailDto>>(
            s => s.GetAllListAsync(uploaded.Id));
        Assert.Equal(["31", "32", "33"], all.Items.Single(d => d.Index == 1).Values);
        // A detail uploaded with an empty Values list comes back as an empty list, because
        // Assert.Empty would throw on null.
        Assert.Empty(all.Items.Single(d => d.Index == 2).Values);
        // The same detail query without a signed-in user must be refused.
        await AnonymousRefusedAsync<IProductionReboundRecordDetailAppService>(s => s.GetAllListAsync(uploaded.Id));
        var paged = await CallAsync<IProductionReboundRecordDetailAppService, Volo.Abp.Application.Dtos.PagedResultDto<ProductionReboundRecordDetailDto>>(
            s => s.GetListAsync(new ProductionReboundRecordDetailGetListInput { RecordId = uploaded.Id }));
        // Both details of the record count, including the one with no values.
        Assert.Equal(2, paged.TotalCount);

        var images = await CallAsync<IProductionReboundRecordImageAppService, Volo.Abp.Application.Dtos.PagedResultDto<ProductionReboundRecordImageDto>>(
            s => s.GetListAsync(new ProductionReboundRecordImageGetListInput { RecordId = uploaded.Id }));
        // Images are sorted by Index first, so the check does not depend on the order the service
        // returns them.
        Assert.Equal(["a.jpg", "b.jpg"], images.Items.OrderBy(i => i.Index).Select(i => i.Url));
    }

    [Fact]
    public async Task Record_list_filters_by_device_operator_component_and_qualified()
    {
        var c1 = await CreateComponentAsync("B1#1");
        var c2 = await CreateComponentAsync("B1#2");
        var op = Guid.NewGuid();
        var r1 = await UploadAsync(new() { DeviceNo = "H-1", OperatorUserId = op, ComponentId = c1.Id, IsQualified = true, RecordTime = DateTime.Today });
        var r2 = await UploadAsync(new() { DeviceNo = "H-2", ComponentId = c2.Id, IsQualified = false, RecordTime = DateTime.Today });

        // Ids are sorted so each comparison ignores the order in which the service returns
        // records.
        async Task<Guid[]> ListAsync(ProductionReboundRecordGetListInput input) =>
            (await CallAsync<IProductionReboundRecordAppService, Volo.Abp.Application.Dtos.PagedResultDto<ProductionReboundRecordDto>>(s => s.GetListAsync(input)))
            .Items.Select(r => r.Id).OrderBy(x => x).ToArray();

        Assert.Equal(new[] { r1.Id, r2.Id }.OrderBy(x => x), await ListAsync(new()));
        Assert.Equal([r2.Id], await ListAsync(new() { DeviceNo = "H-2" }));
        // "H" matches neither "H-1" nor "H-2", so this device filter does not match on a prefix or
        // on part of the number.
        Assert.Empty(await ListAsync(new() { DeviceNo = "H" }));
        // Only r1 was given an operator, so filtering by op leaves r2 out.
        Assert.Equal([r1.Id], await ListAsync(new() { OperatorUserId = op }));
        Assert.Equal([r2.Id], await ListAsync(new() { ComponentId = c2.Id }));
        Assert.Equal([r1.Id], await ListAsync(new() { IsQualified = true }));
        // Filters combine: r2 is both unqualified and on c2.
        Assert.Equal([r2.Id], await ListAsync(new() { IsQualified = false, ComponentId = c2.Id }));
    }
}
