/*
 * Checks the steel bar record services. A component is created, records with details and images
 * are uploaded through IProductionSteelBarDataAppService, and the results are read back through
 * the record, detail and image services. The first test checks what is stored and which server
 * times are stamped during the upload. The second uploads two records on one component and checks
 * each list filter of records, details and images, alone and combined.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.SteelBars.Dtos;

namespace Zalvotia.Ics.Production.SteelBars;

public class ProductionSteelBarRecordAppServiceTests : ProductionTestBase
{
    private Task<ProductionSteelBarRecordDto> UploadAsync(CreateUpdateProductionSteelBarRecordDto input) =>
        CallAsync<IProductionSteelBarDataAppService, ProductionSteelBarRecordDto>(s => s.CreateAsync(input));

    /// <summary>
    /// Returns only the new component's id; its project id is random on each call.
    /// </summary>
    private async Task<Guid> CreateComponentAsync() =>
        (await CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.CreateAsync(
            new CreateProductionComponentDto { ProjectId = Guid.NewGuid(), No = "B3#1", BeamOrder = "B3", StraddleType = "", Remark = "", Type = "" }))).Id;

    [Fact]
    public async Task Upload_stores_record_details_and_images_and_reads_back_with_component()
    {
        var componentId = await CreateComponentAsync();
        // Captured before the upload, so ServerTime on the record and on every detail can be shown
        // to be stamped during CreateAsync.
        var before = DateTime.Now;
        var uploaded = await UploadAsync(new()
        {
            DeviceNo = "S-1", RecordType = 2, ComponentId = componentId, RecordTime = DateTime.Today.AddHours(-1),
            Details = { new() { Direction = 0 }, new() { Direction = 1 } },
            Images = { new() { Index = 1, Url = "x.jpg" } }
        });
        Assert.InRange(uploaded.ServerTime, before, DateTime.Now);

        var read = await CallAsync<IProductionSteelBarRecordAppService, ProductionSteelBarRecordDto>(s => s.GetAsync(uploaded.Id));
        Assert.Equal("B3#1", read.Component.No);
        // RecordType is read back as uploaded.
        Assert.Equal(2, read.RecordType);

        var details = await CallAsync<IProductionSteelBarRecordDetailAppService, ListResultDto<ProductionSteelBarRecordDetailDto>>(s => s.GetAllListAsync(uploaded.Id));
        // Sorted, so detail order is not part of the check.
        Assert.Equal([0, 1], details.Items.Select(d => d.Direction).Order());
        // Details carry their own ServerTime, also set during the upload.
        Assert.All(details.Items, d => Assert.InRange(d.ServerTime, before, DateTime.Now));
        // Anonymous callers must be refused.
        await AnonymousRefusedAsync<IProductionSteelBarRecordDetailAppService>(s => s.GetAllListAsync(uploaded.Id));

        var images = await CallAsync<IProductionSteelBarRecordImageAppService, PagedResultDto<ProductionSteelBarRecordImageDto>>(
            s => s.GetListAsync(new() { RecordId = uploaded.Id }));
        Assert.Equal("x.jpg", Assert.Single(images.Items).Url);
    }

    [Fact]
    public async Task Lists_filter_records_details_and_images()
    {
        var componentId = await CreateComponentAsync();
        // Two hours before midnight today. r2 is five minutes later, which lets the RecordTime
        // filter below separate the two records.
        var t1 = DateTime.Today.AddHours(-2);
        var r1 = await UploadAsync(new()
        {
            DeviceNo = "SCAN-01", RecordType = 1, ComponentId = componentId, RecordTime = t1,
            Details = { new() { Direction = 0 }, new() { Direction = 1 } },
            Images = { new() { Index = 1, Url = "http://h/r1-a.jpg" }, new() { Index = 2, Url = "http://h/r1-b.jpg" } }
        });
        var r2 = await UploadAsync(new()
        {
            DeviceNo = "SCAN-02", RecordType = 2, ComponentId = componentId, RecordTime = t1.AddMinutes(5),
            Details = { new() { Direction = 1 } },
            Images = { new() { Index = 1, Url = "http://h/r2-a.jpg" } }
        });

        async Task<Guid[]> RecordsAsync(ProductionSteelBarRecordGetListInput input) =>
            (await CallAsync<IProductionSteelBarRecordAppService, PagedResultDto<ProductionSteelBarRecordDto>>(s => s.GetListAsync(input))).Items.Select(r => r.Id).ToArray();
        // With no filter, both uploads are returned.
        Assert.Equal(2, (await RecordsAsync(new())).Length);
        // RecordTime t1 matches r1 and not r2, five minutes later.
        Assert.Equal([r1.Id], await RecordsAsync(new() { RecordTime = t1 }));
        // "N-02" appears inside "SCAN-02" only, so this device filter matches part of the number.
        Assert.Equal([r2.Id], await RecordsAsync(new() { DeviceNo = "N-02" }));
        Assert.Equal([r1.Id], await RecordsAsync(new() { RecordType = 1 }));

        async Task<ProductionSteelBarRecordDetailDto[]> DetailsAsync(ProductionSteelBarRecordDetailGetListInput input) =>
            (await CallAsync<IProductionSteelBarRecordDetailAppService, PagedResultDto<ProductionSteelBarRecordDetailDto>>(s => s.GetListAsync(input))).Items.ToArray();
        Assert.Equal(2, (await DetailsAsync(new() { RecordId = r1.Id })).Length);
        // Direction 1 matches one detail from each record.
        Assert.Equal(2, (await DetailsAsync(new() { Direction = 1 })).Length);
        // Both filters apply together, leaving r2's single detail.
        Assert.Equal(r2.Id, Assert.Single(await DetailsAsync(new() { RecordId = r2.Id, Direction = 1 })).RecordId);

        async Task<string[]> ImagesAsync(ProductionSteelBarRecordImageGetListInput input) =>
            (await CallAsync<IProductionSteelBarRecordImageAppService, PagedResultDto<ProductionSteelBarRecordImageDto>>(s => s.GetListAsync(input)))
            .Items.Select(i => i.Url).Order().ToArray();
        // With no filter, all three images come back: two from r1 and one from r2.
        var all = (await CallAsync<IProductionSteelBarRecordImageAppService, PagedResultDto<ProductionSteelBarRecordImageDto>>(s => s.GetListAsync(new()))).Items;
        Assert.Equal(3, all.Count);
        Assert.Equal(["http://h/r1-a.jpg", "http://h/r1-b.jpg"], await ImagesAsync(new() { RecordId = r1.Id }));
        // Index 1 holds r1-a and r2-a.
        Assert.Equal(["http://h/r1-a.jpg", "http://h/r2-a.jpg"], await ImagesAsync(new() { Index = 1 }));
        // The Url filter matches part of the address, here only r1-b.
        Assert.Equal(["http://h/r1-b.jpg"], await ImagesAsync(new() { Url = "-b." }));
        var r2Image = all.Single(i => i.RecordId == r2.Id);
        // r1's images were stamped during the earlier upload, so the single expected result shows
        // the filter matches r2's exact stamp.
        Assert.Equal(["http://h/r2-a.jpg"], await ImagesAsync(new() { ServerTime = r2Image.ServerTime }));
    }
}
