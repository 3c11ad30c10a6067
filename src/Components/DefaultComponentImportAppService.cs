/*
 * Turns an uploaded Excel workbook into new production component records for one part project.
 * ImportAsync loads the part project, opens the bytes as an .xlsx or .xls workbook, and collects
 * the DTOs that GetSheetRecordAsync builds for each sheet in turn. It then sends all of them to
 * CreateListAsync in one call. GetSheetRecordAsync expands each data row into one DTO per unit of
 * its count column, reading cells through GetCellString and GetCellNumeric whatever their stored
 * type.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
namespace Zalvotia.Ics.Production.Components;
public class DefaultComponentImportAppService : 
    ProductionAppService, IComponentImportAppService, IScopedDependency
{
    private readonly IProductionComponentAppService _service;
    private readonly IProjectInfoRepository _projectInfoRepository;
    private readonly IUnitProjectRepository _unitProjectRepository;
    private readonly IPartProjectRepository _partProjectRepository;
    public DefaultComponentImportAppService(IProductionComponentAppService service,
        IProjectInfoRepository projectInfoRepository,
        IUnitProjectRepository unitProjectRepository,
        IPartProjectRepository partProjectRepository
        )
    {
        _service = service;
        _projectInfoRepository = projectInfoRepository;
        _unitProjectRepository = unitProjectRepository;
        _partProjectRepository = partProjectRepository;
    }

    /// <summary>
    /// The part project is loaded first so that its ProjectId, UnitProjectId and Id can be stamped
    /// on every DTO. CreateListAsync runs only after every sheet has parsed, so an exception in any
    /// sheet means no records are sent. The returned string is always empty.
    /// </summary>
    public virtual async Task<string> ImportAsync(byte[] excelBuffer, bool isXlsx, Guid partProjectId)
    {
        var partProject = await _partProjectRepository.GetAsync(partProjectId);
        using (MemoryStream ms = new MemoryStream(excelBuffer))
        {
            IWorkbook? book = isXlsx ? new XSSFWorkbook(ms) : new HSSFWorkbook(ms);
            List<CreateProductionComponentDto> dtos = new List<CreateProductionComponentDto>();
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                var sheet = book.GetSheetAt(i);
                dtos.AddRange(await GetSheetRecordAsync(sheet, partProject.ProjectId, partProject.UnitProjectId, partProject.Id));

            }
            await _service.CreateListAsync(dtos);
        }
        return "";
    }

    /// <summary>
    /// NPOI's row enumerator yields only rows stored in the file, so index counts stored rows
    /// rather than sheet row numbers. The first stored row is treated as a header and skipped.
    /// </summary>
    protected virtual async Task<List<CreateProductionComponentDto>> GetSheetRecordAsync(ISheet sheet, Guid projectId, Guid unitProjectId, Guid partProjectId)
    {
        List<CreateProductionComponentDto> records = new List<CreateProductionComponentDto>();
        var rows = sheet.GetRowEnumerator();
        int index = 0;
        // straddleType and pile carry over from row to row within a sheet. They change only when
        // column 0 or column 2 of a row is filled, so later rows with those columns empty inherit
        // the last values seen.
        String straddleType = "";
        String pile = "";
        while (rows.MoveNext())
        {
            IRow row = (IRow)rows.Current;
            if (index == 0)
            {
                index++;
            }
            else
            {
                index++;
                if (row.GetCell(1) != null && row.GetCell(1).CellType != CellType.Blank)
                {
                    string beamOrder = GetCellString(row, 1);
                    Logger.LogInformation("beamOrder=#{0}#", beamOrder);
                    if (!string.IsNullOrEmpty(beamOrder))
                    {
                        // Rows whose trimmed column-1 text equals this literal are skipped
                        // entirely and carry nothing forward.
                        if (!beamOrder.Trim().Equals("型号"))
                        {
                            if (row.GetCell(0) != null && row.GetCell(0).CellType != CellType.Blank)
                            {
                                straddleType = GetCellString(row, 0);
                            }

                            if (row.GetCell(2) != null && row.GetCell(2).CellType != CellType.Blank)
                            {
                                pile = GetCellString(row, 2);
                            }

                            // Column 3 is the count, and the loop creates one DTO per unit,
                            // numbered from 1. A beam order of 5 with a count of 3 gives No values
                            // 5#1, 5#2 and 5#3. A count of 0, a negative count or an empty cell
                            // gives none, and 2.5 gives two.
                            var number = GetCellNumeric(row, 3);
                            for (int i = 1; i <= number; i++)
                            {
                                var length = GetCellNumeric(row, 4);//获取长度
                                var yzhp = GetCellString(row, 5);//获取预制厂
                                var sjjxzh = GetCellString(row, 6);//获取架设机械证号
                                var remark = GetCellString(row, 7);//获取特征
                                var chiCunL = GetCellNumeric(row, 8);
                                var chiCunW = GetCellNumeric(row, 9);
                                var chiCunH = GetCellNumeric(row, 10);

                                var dto = new CreateProductionComponentDto()
                                {
                                    ProjectId = projectId,
                                    UnitProjectId = unitProjectId,
                                    PartProjectId = partProjectId,
                                    BeamOrder = beamOrder,
                                    Type = "",
                                    StraddleType = straddleType,
                                    No = beamOrder + "#" + i,
                                    Pile = pile,
                                    Length = length,
                                    YZHP = yzhp,
                                    SJJXZH = sjjxzh,
                                    Remark = remark,
                                    ExtraProperties = new ExtraPropertyDictionary()
                                };
                                // The extra properties repeat row values under other keys: the
                                // column-4 length, columns 5 to 7, the carried-forward pile under
                                // ChiCun, and the sizes from columns 8 to 10.
                                dto.SetProperty("FangLiang", length);
                                dto.SetProperty("QiDiao", yzhp);
                                dto.SetProperty("Tong", sjjxzh);
                                dto.SetProperty("TeZheng", remark);
                                dto.SetProperty("ChiCun", pile);
                                dto.SetProperty("ChiCunL", chiCunL);
                                dto.SetProperty("ChiCunW", chiCunW);
                                dto.SetProperty("ChiCunH", chiCunH);
                                records.Add(dto);
                            }

                        }
                    }
                }
            }
        }
        return records;
    }

    /// <summary>
    /// Numbers are converted with the current culture, so 2.0 becomes 2. Formulas return their
    /// cached result without being recalculated, and a cached error or blank gives an empty string.
    /// Any other type, such as Error, returns its enum name.
    /// </summary>
    protected virtual string GetCellString(IRow row, int cellnum)
    {
        ICell cell = row.GetCell(cellnum);
        if (cell == null || cell.CellType == CellType.Blank) return "";
        switch (cell.CellType)
        {
            case CellType.Blank: return "";
            case CellType.Numeric: return cell.NumericCellValue.ToString();
            case CellType.String: return cell.StringCellValue;
            case CellType.Boolean: return cell.BooleanCellValue.ToString();
            case CellType.Formula:
                return cell.CachedFormulaResultType switch
                {
                    CellType.Numeric => cell.NumericCellValue.ToString(),
                    CellType.String => cell.StringCellValue,
                    CellType.Boolean => cell.BooleanCellValue.ToString(),
                    _ => ""
                };
            default: return cell.CellType.ToString();
        }
    }

    protected virtual double GetCellNumeric(IRow row, int cellnum)
    {
        ICell cell = row.GetCell(cellnum);
        try
        {
            if (cell != null)
            {
                switch (cell.CellType)
                {
                    case CellType.Formula:
                        return cell.NumericCellValue;
                    case CellType.Numeric:
                        return cell.NumericCellValue;
                    case CellType.String:
                        return Convert.ToDouble(cell.StringCellValue);
                    default:
                        break;
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        return 0;
    }

    /// <summary>
    /// Truncates to two decimals: 3.14159 times 100 is 314.159, Convert.ToInt32 rounds this to 314,
    /// and dividing by 100 gives 3.14. A product outside the Int32 range throws OverflowException.
    /// </summary>
    protected virtual double FormatDouble2(double value)
    {
        return Convert.ToInt32(value * 100) / 100d;
    }
}
