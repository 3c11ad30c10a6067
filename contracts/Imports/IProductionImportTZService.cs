using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Imports;

/// <summary>
/// Imports the progress ledger workbook: one sheet per project.
/// </summary>
public interface IProductionImportTZService : IApplicationService
{
    Task<string> ImportAsync(byte[] excelData, bool isXlsx);
}
