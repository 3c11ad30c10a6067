using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Components;

/// <summary>
/// Imports the components of a part project from a workbook.
/// </summary>
public interface IComponentImportAppService : IApplicationService
{
    Task<string> ImportAsync(byte[] excelBuffer, bool isXlsx, Guid partProjectId);
}
