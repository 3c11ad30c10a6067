/*
 * Declares the production reports: pedestal state and usage per group or area, monthly pedestal
 * counts, project progress and counts, and headline totals. The last four methods all take a
 * ProductionReportMonthlyRequestDto, which holds an optional project and a half-open date range.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Reports.Dtos;

namespace Zalvotia.Ics.Production.Reports;

public interface IProductionReportAppService : IApplicationService
{
    Task<ListResultDto<ProductionPedestalDto>> GetPedestalListAsync(Guid groupId);

    Task<ListResultDto<ProductionTimeCountReportDto>> GetPedestalMonthlyCountListAsync(string type);

    Task<ListResultDto<ProductionPedestalAreaReportDto>> GetPedestalAreaReportAsync(Guid areaId);

    Task<ListResultDto<ProductionPedestalAreaReportDto>> GetProductionPedestalCountListAsync();

    Task<ListResultDto<ProjectProgressDto>> GetProjectProgressListAsync();

    Task<ListResultDto<ProjectCountListDto>> GetProjectCountListAsync(ProjectCountListRequestDto input);

    Task<GetTotlaCountDto> GetTotlaCountAsync();

    Task<List<ProductionReportMonthlyDto>> GetMonthlyListAsync(ProductionReportMonthlyRequestDto input);

    /// <summary>
    /// Splits the counts into those before the period, before its end and within it.
    /// </summary>
    Task<List<ProductionReportProgressDto>> GetProgressListAsync(ProductionReportMonthlyRequestDto input);

    Task<List<ProductionReportMonthlyStatementDto>> GetMonthlyStatementListAsync(ProductionReportMonthlyRequestDto input);

    Task<List<ProductionReportYearlyStatementDto>> GetYearlyStatementListAsync(ProductionReportMonthlyRequestDto input);
}
