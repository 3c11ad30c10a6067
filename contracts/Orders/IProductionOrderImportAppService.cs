using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Orders;

/// <summary>
/// Imports the lines of a production order from a workbook.
/// </summary>
public interface IProductionOrderImportAppService : IApplicationService
{
    /// <summary>
    /// Returns the imported beam orders joined by commas, "0" when none, or the error message.
    /// </summary>
    Task<string> ImportAsync(byte[] excelBuffer, bool isXlsx, Guid orderId);
}
