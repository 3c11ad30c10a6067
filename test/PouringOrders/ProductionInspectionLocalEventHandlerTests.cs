/*
 * Tests the handler the test expects to react to ProductionInspection rows inserted and deleted
 * directly through the generic repository, bypassing the application service. Each save or delete
 * should update the component's per-type completion fields and its InspectionStep. Saves and reads
 * each run in their own unit of work, so the handler's changes are committed before every check.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;

namespace Zalvotia.Ics.Production.Inspections;

public class ProductionInspectionLocalEventHandlerTests : ProductionTestBase
{
    /// <summary>
    /// Inserts a raw inspection with the given type and state, and with RecordTime set to today
    /// minus daysAgo.
    /// </summary>
    private Task<ProductionInspection> SaveAsync(Guid componentId, ProductionInspectionType type, ProductionInspectionState state, int daysAgo) =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IRepository<ProductionInspection, Guid>>().InsertAsync(new ProductionInspection(Guid.NewGuid())
        {
            ComponentId = componentId, Type = type, State = state, RecordTime = DateTime.Today.AddDays(-daysAgo)
        }));

    private Task<ProductionComponent> GetComponentAsync(Guid id) =>
        WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().GetAsync(id));

    [Fact]
    public async Task Inspections_mirror_onto_the_component_by_type_and_set_the_inspection_step()
    {
        // The component starts with framework marked and InspectionStep at Painting. The first
        // Binding save showing Binding therefore proves the step follows the latest inspection
        // even when it moves backwards.
        var id = (await WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().InsertAsync(new ProductionComponent(Guid.NewGuid())
        {
            ProjectId = Guid.NewGuid(), No = "B1#1", NoOrder = "", BeamOrder = "B1", StraddleType = "", Type = "",
            IsFramework = true, FrameworkTime = DateTime.Today, FrameworkUserId = AdminId, InspectionStep = ProductionInspectionType.Painting
        }))).Id;

        // A Binding inspection in state QualityNormal is expected here to end binding, with the
        // end time five days ago and the admin as user.
        var binding = await SaveAsync(id, ProductionInspectionType.Binding, ProductionInspectionState.QualityNormal, 5);
        var c = await GetComponentAsync(id);
        Assert.Equal((true, DateTime.Today.AddDays(-5), AdminId, ProductionInspectionType.Binding), (c.IsBindingEnd, c.BindingEndTime, c.BindingEndUserId!.Value, c.InspectionStep));

        // Two qualified framework inspections are saved, 4 and 3 days ago. The end time stays at
        // four days ago after the second save.
        var frame = await SaveAsync(id, ProductionInspectionType.FrameWork, ProductionInspectionState.Qualified, 4);
        await SaveAsync(id, ProductionInspectionType.FrameWork, ProductionInspectionState.Qualified, 3);
        c = await GetComponentAsync(id);
        Assert.Equal((true, DateTime.Today.AddDays(-4), true, ProductionInspectionType.FrameWork), (c.IsFrameworkEnd, c.FrameworkEndTime, c.IsFramework, c.InspectionStep));

        // Deleting one of the two qualified framework inspections clears IsFrameworkEnd even
        // though the other remains, while framework itself stays marked.
        await WithUnitOfWorkAsync(sp => sp.GetRequiredService<IRepository<ProductionInspection, Guid>>().DeleteAsync(frame.Id));
        c = await GetComponentAsync(id);
        Assert.Equal((false, true), (c.IsFrameworkEnd, c.IsFramework));

        // A QualityNormal framework inspection clears the framework start fields as well as the
        // end fields.
        await SaveAsync(id, ProductionInspectionType.FrameWork, ProductionInspectionState.QualityNormal, 2);
        c = await GetComponentAsync(id);
        Assert.Equal((false, null, null, false, null), (c.IsFramework, c.FrameworkTime, c.FrameworkUserId, c.IsFrameworkEnd, c.FrameworkEndTime));

        await SaveAsync(id, ProductionInspectionType.EndInspection, ProductionInspectionState.Qualified, 1);
        Assert.Equal(ProductionInspectionType.EndInspection, (await GetComponentAsync(id)).InspectionStep);
        // Later EndInspection and Painting saves move the step but leave the binding end flag
        // untouched.
        await SaveAsync(id, ProductionInspectionType.Painting, ProductionInspectionState.Qualified, 0);
        c = await GetComponentAsync(id);
        Assert.Equal((ProductionInspectionType.Painting, true), (c.InspectionStep, c.IsBindingEnd));

        // Deleting the binding inspection clears IsBindingEnd but keeps BindingEndTime, and the
        // step returns to Binding after Painting.
        await WithUnitOfWorkAsync(sp => sp.GetRequiredService<IRepository<ProductionInspection, Guid>>().DeleteAsync(binding.Id));
        c = await GetComponentAsync(id);
        Assert.Equal((false, DateTime.Today.AddDays(-5), ProductionInspectionType.Binding), (c.IsBindingEnd, c.BindingEndTime, c.InspectionStep));
    }
}
