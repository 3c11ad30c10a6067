/*
 * Tests the ledger import that sets pouring data on existing components. A sheet is matched to a
 * project by its name or short name, and each row's number to a component. A matched row with a
 * pouring date updates the component's plan, pouring and curing times and adds a pouring order.
 * Unknown sheets and numbers come back as message lines. The result is read back both from
 * repositories and through the pouring order service.
 */
using Microsoft.Extensions.DependencyInjection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.Production.PouringOrders.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Imports;

public class ProductionImportTZServiceTests : ProductionTestBase
{
    /// <summary>A ledger workbook: three header rows, then one row a component (No in D, pouring date in I).</summary>
    private static byte[] Workbook(IWorkbook book, params (string Sheet, string No, DateTime? Poured)[] rows)
    {
        // The date style makes the pouring cell a formatted date instead of a bare number.
        var dateStyle = book.CreateCellStyle();
        dateStyle.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd");
        foreach (var group in rows.GroupBy(r => r.Sheet))
        {
            var sheet = book.CreateSheet(group.Key);
            // Rows 0 to 2 hold only header text in column D, so data starts at row index 3.
            for (var i = 0; i < 3; i++) sheet.CreateRow(i).CreateCell(3).SetCellValue("header");
            foreach (var (row, index) in group.Select((r, i) => (r, i + 3)))
            {
                var line = sheet.CreateRow(index);
                // Column B holds the position that ends up as the order's ConsPos.
                line.CreateCell(1).SetCellValue("Pier 3");
                line.CreateCell(3).SetCellValue(row.No);
                // A row with no date gets no cell in column I.
                if (row.Poured is { } poured)
                {
                    var cell = line.CreateCell(8);
                    cell.SetCellValue(poured);
                    cell.CellStyle = dateStyle;
                }
            }
        }
        using var ms = new MemoryStream();
        book.Write(ms);
        return ms.ToArray();
    }

    [Fact]
    public async Task Import_updates_listed_components_adds_pouring_orders_and_reports_unknown_sheets_and_numbers()
    {
        var poured = DateTime.Today.AddDays(-10);
        var (a, b) = await WithUnitOfWorkAsync(async sp =>
        {
            var projects = sp.GetRequiredService<IProjectInfoRepository>();
            // The sheet names match the first project by Name and the second by ShortName.
            var p1 = await projects.InsertAsync(new ProjectInfo { Name = "Bridge 7", ShortName = "B7", SysNo = "Production" });
            var p2 = await projects.InsertAsync(new ProjectInfo { Name = "Viaduct 9", ShortName = "V9", SysNo = "Production" });
            var components = sp.GetRequiredService<IProductionComponentRepository>();
            // Components start with empty codes and no plan or pouring data, so every value
            // checked later comes from the import.
            ProductionComponent New(Guid projectId, string no) => new(Guid.NewGuid()) { ProjectId = projectId, No = no, NoOrder = "", BeamOrder = "", StraddleType = "", Type = "" };
            return ((await components.InsertAsync(New(p1.Id, "A1"))).Id, (await components.InsertAsync(New(p2.Id, "B2T梁"))).Id);
        });

        // There are four sheets: Bridge 7 with one known and one unknown number, a sheet that
        // matches no project, and one more sheet whose A1 row adds no further order, as the count
        // of two below shows.
        var xlsx = Workbook(new XSSFWorkbook(), ("Bridge 7", "A1", poured), ("Bridge 7", "X9", poured), ("Nowhere", "A1", poured), ("预应力张拉", "A1", poured));
        var xlsxText = await CallAsync<IProductionImportTZService, string>(s => s.ImportAsync(xlsx, true));
        // The xls sheet uses the short name, and its number B2 is shorter than the stored
        // component number, yet it is matched with no message.
        var xlsText = await CallAsync<IProductionImportTZService, string>(s => s.ImportAsync(Workbook(new HSSFWorkbook(), ("V9", "B2", poured)), false));

        // One line reports the unknown number on a known sheet and one the unknown sheet; the last
        // sheet produces no line.
        Assert.Equal(["[Bridge 7] X9 不存在", "【Nowhere】不存在"], xlsxText.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        Assert.Equal("", xlsText);
        await WithUnitOfWorkAsync(async sp =>
        {
            var orders = await sp.GetRequiredService<IProductionPouringOrderRecordRepository>().GetListAsync();
            // There is one order for A1 and one for B2 from the xls file, and none for the
            // unmatched rows.
            Assert.Equal(2, orders.Count);
            foreach (var id in new[] { a, b })
            {
                var c = await sp.GetRequiredService<IProductionComponentRepository>().GetAsync(id);
                var order = orders.Single(o => o.ComponentId == id);
                // PlanTime is the pouring date, and the binding and framework flags are set.
                Assert.Equal((poured, poured, true, true), (c.PlanTime, c.PouringTime!.Value.Date, c.IsBindingEnd, c.IsFrameworkEnd));
                // The end times are offsets from the pouring time: three hours to the pouring end,
                // and 75 hours, which is three days and three hours, to the spray curing end.
                Assert.Equal((c.PouringTime.Value.AddHours(3), c.PouringTime.Value.AddHours(75), false), (c.PouringEndTime, c.SprayCuringEndTime, c.IsInStorage));
                // The order takes its position from column B and its project from the component.
                Assert.Equal(($"JZL-{poured:yyyyMMdd}-4", "Pier 3", c.ProjectId, ProductionPouringOrderStep.Add), (order.Code, order.ConsPos, order.ProjectId, order.CurrentStep));
                // The component records its pouring order with the pouring time and the same step.
                Assert.Equal((true, c.PouringTime, ProductionPouringOrderStep.Add), (c.IsPouringOrder, c.PouringOrderTime, c.PouringOrderStep));
            }
        });

        // The import's quality and security user is not in this database: the order still reads back, without user names.
        var read = await CallAsync<IProductionPouringOrderRecordAppService, ProductionPouringOrderRecordDto>(s => s.GetByComponentIdAsync(a));
        // QualityUserId has a value even though no user names are found.
        Assert.Equal(($"JZL-{poured:yyyyMMdd}-4", true, null, null), (read.Code, read.QualityUserId.HasValue, read.QualityUserName, read.SecurityUserName));
    }
}
