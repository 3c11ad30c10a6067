/*
 * Tests the order import from spreadsheets in both xlsx and xls format. Each row names a beam
 * order, creates or updates its component type and its detail line on the order, and the call
 * returns what it imported. The asserts cover new types, and updates to an existing type that keep
 * its other properties. They also cover components built from counts, a sheet with no data rows,
 * and a bad count that throws and saves no line.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Volo.Abp;
using Volo.Abp.Data;
using Zalvotia.Ics.Production.Components;

namespace Zalvotia.Ics.Production.Orders;

public class ProductionOrderImportAppServiceTests : OrdersTestBase
{
    /// <summary>A header row, then a row a line: straddle, type code, size, count, volume, lifting, tong, feature, L, W, H.</summary>
    private static byte[] Workbook(IWorkbook book, params object[][] rows)
    {
        // Both workbook kinds go through the same IWorkbook calls, so one helper writes both xlsx
        // and xls.
        var sheet = book.CreateSheet("S");
        // The loop runs rows.Length + 1 times because row 0 is the header; with no rows the sheet
        // holds only the header.
        for (var r = 0; r <= rows.Length; r++)
        {
            var row = sheet.CreateRow(r);
            // The header always has 11 cells, so a short data row such as the B3 one still sits
            // under a full header.
            var values = r == 0 ? Enumerable.Range(0, 11).Select(c => (object)("H" + c)).ToArray() : rows[r - 1];
            for (var c = 0; c < values.Length; c++)
            {
                // Numbers become numeric cells and an empty string becomes a blank cell. Any other
                // value must be a string, or the cast throws.
                if (values[c] is double d) row.CreateCell(c).SetCellValue(d);
                else if (values[c] is "") row.CreateCell(c, CellType.Blank);
                else row.CreateCell(c).SetCellValue((string)values[c]);
            }
        }
        using var ms = new MemoryStream();
        book.Write(ms);
        return ms.ToArray();
    }

    private Task<string> ImportAsync(byte[] file, bool isXlsx, Guid orderId)
        => CallAsync<IProductionOrderImportAppService, string>(s => s.ImportAsync(file, isXlsx, orderId));

    [Fact]
    public async Task Xlsx_and_xls_rows_create_or_update_types_and_lines_and_a_failure_throws_its_message()
    {
        var p = await SeedPartAsync("P1");
        var order = await SeedOrderAsync(p, "O1");
        // An existing B2 type with straddle S0 and two extra properties shows which values the
        // import overwrites.
        var oldType = NewType(p, "B2", "S0");
        oldType.SetProperty("Keep", "k").SetProperty("Tong", "old");
        await SeedAsync(oldType);
        // B2 already has a line on the order, so the import must update that line rather than add
        // one.
        await SeedAsync(new ProductionOrderDetail { OrderId = order.Id, TypeInfoId = oldType.Id, BeamOrder = "B2", Count = 1 });

        var xlsx = Workbook(new XSSFWorkbook(),
            ["S1", "B1", "10x20", 2.0, 1.5, "Q", "T1", "F1", 1.0, 2.0, 3.0],
            ["", "B2", "", 3.0, 2.25, "Q", "T2", "F2", 1.0, 2.0, 3.0]);
        // The result lists the imported beam orders in row order.
        Assert.Equal("B1,B2", await ImportAsync(xlsx, true, order.Id));

        var types = await RowsAsync<ProductionComponentTypeInfo>();
        var b1 = types.Single(t => t.BeamOrder == "B1");
        // The new type takes its straddle from the first column, its remark from the feature
        // column, FangLiang from the volume and ChiCun from the size.
        Assert.Equal(("S1", "F1", 1.5, "10x20"), (b1.StraddleType, b1.Remark, b1.GetProperty<double>("FangLiang"), b1.GetProperty<string>("ChiCun")));
        var b2 = types.Single(t => t.BeamOrder == "B2");
        // B2 keeps its id, its Keep value and straddle S0 while its straddle cell is blank, and
        // takes the new tong value. It gets size 10x20 from the row above, since its own size cell
        // is blank.
        Assert.Equal((oldType.Id, "k", "T2", "10x20", "S0"), (b2.Id, b2.GetProperty<string>("Keep"), b2.GetProperty<string>("Tong"), b2.GetProperty<string>("ChiCun"), b2.StraddleType));
        var lines = await RowsAsync<ProductionOrderDetail>();
        // There are two lines only: a new B1 line with count 2, and the existing B2 line raised
        // from 1 to 3, each pointing at its type.
        Assert.Equal($"B1:2:{b1.Id},B2:3:{b2.Id}", string.Join(",", lines.OrderBy(l => l.BeamOrder).Select(l => $"{l.BeamOrder}:{l.Count}:{l.TypeInfoId}")));
        Assert.Equal("B2#1,B2#2,B2#3", await ComponentNosAsync(b2.Id));

        // An xls row with only five cells still imports.
        Assert.Equal("B3", await ImportAsync(Workbook(new HSSFWorkbook(), ["S3", "B3", "5", 1.0, 1.0]), false, order.Id));
        Assert.Equal("B3#1", await ComponentNosAsync((await RowsAsync<ProductionComponentTypeInfo>(t => t.BeamOrder == "B3")).Single().Id));
        // A sheet with only the header returns "0" rather than a list of beam orders.
        Assert.Equal("0", await ImportAsync(Workbook(new XSSFWorkbook()), true, order.Id));

        // The count cell holds text, so parsing fails; the service wraps the FormatException in a
        // user-facing error.
        var failed = await Assert.ThrowsAsync<UserFriendlyException>(() => ImportAsync(Workbook(new XSSFWorkbook(), ["S1", "B4", "", "many", 1.0]), true, order.Id));
        Assert.IsType<FormatException>(failed.InnerException);
        // There are still three lines, so the failed import added none for B4.
        Assert.Equal(3, (await RowsAsync<ProductionOrderDetail>()).Count);
    }
}
