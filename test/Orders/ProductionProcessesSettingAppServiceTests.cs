/*
 * Tests the process settings service. Listing an empty table creates one setting for each of
 * eleven component states, and later lists add no more. An update links a setting to a message
 * group, and the list then shows that group's name. One create and one delete leave the total at
 * eleven.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.MessageCenter.Users;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.Infos.Dtos;
using Zalvotia.Ics.Production.Orders;

namespace Zalvotia.Ics.Production.Infos;

public class ProductionProcessesSettingAppServiceTests : OrdersTestBase
{
    /// <summary>
    /// A page size of 50 holds all the seeded settings in one page.
    /// </summary>
    private Task<PagedResultDto<ProductionProcessesSettingDto>> ListAsync()
        => CallAsync<IProductionProcessesSettingAppService, PagedResultDto<ProductionProcessesSettingDto>>(s => s.GetListAsync(new() { MaxResultCount = 50 }));

    [Fact]
    public async Task An_empty_list_seeds_one_setting_a_step_and_lists_carry_the_group_name()
    {
        var group = await SeedAsync(new MessageCenterGroup { Name = "Yard crew" });

        var seeded = await ListAsync();
        // Processes is an enum, so Order sorts by its numeric value; the expected string is in
        // that order, not alphabetical.
        Assert.Equal("InRebar,InRebarCompleted,Loaded,Unloaded,Vibrating,VibratorMove,VibratorStop,Scalping,Demolding,Stored,Unstored",
            string.Join(",", seeded.Items.Select(x => x.Processes).Order()));
        // A page past the end still reports 11 in total, so the second list did not seed again.
        Assert.Equal(11, (await CallAsync<IProductionProcessesSettingAppService, PagedResultDto<ProductionProcessesSettingDto>>(s => s.GetListAsync(new() { SkipCount = 50 }))).TotalCount);

        var stored = seeded.Items.Single(x => x.Processes == ProductionComponentCurrentState.Stored);
        await CallAsync<IProductionProcessesSettingAppService>(s => s.UpdateAsync(stored.Id, new() { MessageGroupId = group.Id }));
        // The new setting points at a random group id with no group row behind it, and the list
        // below still loads.
        await CallAsync<IProductionProcessesSettingAppService, ProductionProcessesSettingDto>(s => s.CreateAsync(
            new() { Processes = ProductionComponentCurrentState.ProductionPlan, MessageGroupId = Guid.NewGuid() }));
        await CallAsync<IProductionProcessesSettingAppService>(s => s.DeleteAsync(seeded.Items[0].Id));

        var list = await ListAsync();
        // Eleven were seeded, one was created and one deleted.
        Assert.Equal(11, list.TotalCount);
        Assert.Equal("Yard crew", list.Items.Single(x => x.Id == stored.Id).MessageGroupName);
        Assert.Equal(group.Id, (await CallAsync<IProductionProcessesSettingAppService, ProductionProcessesSettingDto>(s => s.GetAsync(stored.Id))).MessageGroupId);
    }
}
