/*
 * Test helpers for the order tests build a project, unit and part from one name, attach orders and
 * component types to that part, and read rows back either as lists or as one joined string of
 * component numbers. The Part record carries the three ids from SeedPartAsync into SeedOrderAsync
 * and NewType, so every order and type in a test points at the same part.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Orders;

/// <summary>Seeds rows, each in a unit of work of its own; reads rows back, soft-deleted ones too.</summary>
public abstract class OrdersTestBase : ProductionTestBase
{
    /// <summary>
    /// Holds the ids of the project, unit and part that SeedPartAsync creates together, so every
    /// row built from it gets all three ids consistent.
    /// </summary>
    protected record Part(Guid ProjectId, Guid UnitId, Guid PartId);

    /// <summary>
    /// Loads the entity by id inside a unit of work and lets the delegate change it in place. No
    /// update call follows, so the tests rely on the change being stored when that unit of work
    /// ends. GetAsync is used, so a missing id fails instead of silently skipping the change.
    /// </summary>
    protected Task UpdateAsync<T>(Guid id, Action<T> change) where T : class, IEntity<Guid>
        => WithUnitOfWorkAsync(async sp => change(await sp.GetRequiredService<IRepository<T, Guid>>().GetAsync(id)));

    protected async Task<Part> SeedPartAsync(string name)
    {
        // Names are derived from the one argument: SeedPartAsync("P1") gives project "P1", unit
        // "P1-U" and part "P1-P", which are the names the service tests expect in returned DTOs.
        var project = await SeedAsync(new ProjectInfo { Name = name });
        var unit = await SeedAsync(new UnitProject { Name = name + "-U" });
        // The part row links to the project and unit stored just before it, so it needs their ids
        // and must be seeded last.
        var part = await SeedAsync(new PartProject { Name = name + "-P", ProjectId = project.Id, UnitProjectId = unit.Id });
        return new Part(project.Id, unit.Id, part.Id);
    }

    /// <summary>
    /// The order copies all three ids from the part; only the code differs between orders in a
    /// test.
    /// </summary>
    protected Task<ProductionOrder> SeedOrderAsync(Part p, string code)
        => SeedAsync(new ProductionOrder { ProjectId = p.ProjectId, UnitProjectId = p.UnitId, PartProjectId = p.PartId, Code = code });

    /// <summary>
    /// Builds a type without saving it, so a caller can set extra properties before seeding it.
    /// Straddle type defaults to "S" and remark to empty.
    /// </summary>
    protected static ProductionComponentTypeInfo NewType(Part p, string beamOrder, string straddleType = "S", string remark = "")
        => new() { ProjectId = p.ProjectId, UnitProjectId = p.UnitId, PartProjectId = p.PartId, BeamOrder = beamOrder, StraddleType = straddleType, Remark = remark };

    protected Task<List<T>> RowsAsync<T>(Func<T, bool>? where = null) where T : class, IEntity<Guid>
        => WithUnitOfWorkAsync(async sp =>
        {
            // With the soft-delete filter off, deleted rows come back with IsDeleted set, which is
            // how the tests check that a delete was soft. The filter stays off only inside this
            // using block.
            using (sp.GetRequiredService<IDataFilter>().Disable<Volo.Abp.ISoftDelete>())
            {
                // All rows are loaded and then filtered in memory. ToList runs before the using
                // block ends, so the filter is still off while the query executes. A null
                // predicate keeps every row.
                return (await sp.GetRequiredService<IRepository<T, Guid>>().GetListAsync()).Where(where ?? (_ => true)).ToList();
            }
        });

    /// <summary>Component numbers of a type in order; soft-deleted ones marked with a leading '-'.</summary>
    protected async Task<string> ComponentNosAsync(Guid typeInfoId)
        => string.Join(",", (await RowsAsync<ProductionComponent>(c => c.TypeInfoId == typeInfoId))
            .OrderBy(c => c.NoOrder).Select(c => (c.IsDeleted ? "-" : "") + c.No));
}
