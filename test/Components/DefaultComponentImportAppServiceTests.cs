/*
 * Checks the spreadsheet import of components. The same sheet is built twice, as an xlsx and as an
 * xls workbook, and each is imported under a part project of its own in one shared unit project.
 * The components read back for each part must meet the same expectations. These include a merged
 * straddle type and pile reaching every row below them, the row past the merged range included.
 */
using Microsoft.Extensions.DependencyInjection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Volo.Abp.Data;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Components;

public class DefaultComponentImportAppServiceTests : ComponentTestBase
{
    /// <summary>A header, two beam orders sharing a merged straddle type and pile, one more with those cells missing, and a repeated header row.</summary>
    private static byte[] Workbook(IWorkbook book)
    {
        var sheet = book.CreateSheet("Beams");
        object[][] rows =
        [
            ["Straddle", "Model", "Pile", "Count"],
            ["S1", "B1", "P1", 2, 12.5, "Y", "J", "R", 1, 2, 3],
            ["", "B2", "", 1, 8, "", "", "", 0, 0, 0],
            [null, "B3", null, 1],
            ["", "型号", "", 0],
        ];
        for (var r = 0; r < rows.Length; r++)
        {
            var row = sheet.CreateRow(r);
            for (var i = 0; i < rows[r].Length; i++)
            {
                // A null leaves the cell absent, while an empty string creates a blank cell, so
                // the B2 and B3 rows test both kinds of missing value.
                if (rows[r][i] is null) continue;
                var cell = row.CreateCell(i);
                if (rows[r][i] is string s) { if (s != "") cell.SetCellValue(s); }
                else cell.SetCellValue(Convert.ToDouble(rows[r][i]));
            }
        }
        // Rows 1 and 2 of column 0 (straddle) and of column 2 (pile) are merged; only the first
        // row of each range holds a value, "S1" and "P1".
        sheet.AddMergedRegion(new CellRangeAddress(1, 2, 0, 0));
        sheet.AddMergedRegion(new CellRangeAddress(1, 2, 2, 2));
        using var ms = new MemoryStream();
        book.Write(ms);
        return ms.ToArray();
    }

    [Fact]
    public async Task Xlsx_and_xls_rows_give_numbered_components_with_extra_properties_and_merged_values_carried_down()
    {
        var unit = Guid.NewGuid();
        var parts = new List<Guid>();
        // The flag given as the import's second argument is true for the XSSF (xlsx) workbook and
        // false for the HSSF (xls) one.
        foreach (var (book, xlsx) in new (IWorkbook, bool)[] { (new XSSFWorkbook(), true), (new HSSFWorkbook(), false) })
        {
            // A new part per format lets the rows of the two imports be told apart by
            // PartProjectId, though they share the project and the unit.
            var part = await SeedAsync(new PartProject { Name = "Part", ProjectId = ProjectId, UnitProjectId = unit });
            parts.Add(part.Id);
            await CallAsync<IComponentImportAppService, string>(s => s.ImportAsync(Workbook(book), xlsx, part.Id));
        }

        var rows = await WithUnitOfWorkAsync(sp => sp.GetRequiredService<IProductionComponentRepository>().GetListAsync());
        foreach (var part in parts)
        {
            var mine = rows.Where(x => x.PartProjectId == part).OrderBy(x => x.No).ToList();
            // A count of 2 makes B1#1 and B1#2, and a count of 1 makes one each of B2 and B3,
            // numbered from 1. The last row adds none. The list is in ordinal order of No.
            Assert.Equal(["B1#1", "B1#2", "B2#1", "B3#1"], mine.Select(x => x.No));
            Assert.All(mine, x => Assert.Equal((ProjectId, unit, "S1", "P1"), (x.ProjectId, x.UnitProjectId!.Value, x.StraddleType, x.Pile)));
            // mine[0] is B1#1, the only row with cells past the count; 12.5, "R", 1 and 3 sit in
            // its columns 4, 7, 8 and 10 and are expected among its extra properties.
            Assert.Equal((12.5, "R", 1.0, 3.0), (mine[0].GetProperty<double>("FangLiang"), mine[0].GetProperty<string>("TeZheng"), mine[0].GetProperty<double>("ChiCunL"), mine[0].GetProperty<double>("ChiCunH")));
            // mine[2] is B2#1; its beam order comes from the model column and its length of 8 from
            // its own row.
            Assert.Equal(("B2", 8.0), (mine[2].BeamOrder, mine[2].Length));
        }
    }
}
