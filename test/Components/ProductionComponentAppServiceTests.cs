using Zalvotia.Ics.Production.Components.Dtos;

namespace Zalvotia.Ics.Production.Components;

public class ProductionComponentAppServiceTests : ProductionTestBase
{
    [Fact]
    public async Task Create_then_get_in_another_unit_of_work_reads_it_back()
    {
        var projectId = Guid.NewGuid();
        var created = await CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.CreateAsync(
            new CreateProductionComponentDto { ProjectId = projectId, No = "B2#7", BeamOrder = "B2", StraddleType = "", Remark = "", Type = "" }));

        var read = await CallAsync<IProductionComponentAppService, ProductionComponentDto>(s => s.GetAsync(created.Id));

        Assert.Equal("B2#7", read.No);
        Assert.Equal("B2#0007", read.NoOrder);
        Assert.Equal(projectId, read.ProjectId);
    }
}
