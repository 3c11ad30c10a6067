/*
 * Back-fills production progress on existing components from a ledger workbook. ImportAsync loads
 * all projects, components and pouring order records once. It matches each sheet by name to a
 * project and passes the sheet to DoSheetDataAsync along with those shared lists. DoSheetDataAsync
 * finds the component for each row and derives plan, binding, form, pouring, spray-curing and
 * storage times from a few date columns. It also adds a pouring order where the preloaded records
 * have none for that component, then saves the sheet before the next one is read.
 */
using AutoMapper.Internal;
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.PouringOrders;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.ProjectManagement.Projects.Dtos;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production.Imports;

public class ProductionImportTZService : ProductionAppService, IProductionImportTZService
{
    private readonly IProductionComponentRepository _repository;
    private readonly IProjectInfoRepository _projectInfoRepository;
    private readonly IProductionPouringOrderRecordRepository _pouringOrderRecordRepository;
    public ProductionImportTZService(
        IProductionComponentRepository repository,
        IProjectInfoRepository projectInfoRepository,
        IProductionPouringOrderRecordRepository pouringOrderRecordRepository
        )
    {
        _repository = repository;
        _projectInfoRepository = projectInfoRepository;
        _pouringOrderRecordRepository = pouringOrderRecordRepository;
    }

    public async Task<string> ImportAsync(byte[] excelData, bool isXlsx)
    {
        var projectInfos = await _projectInfoRepository.GetListAsync();
        List<ProductionComponent> components = await _repository.GetListAsync();

        List<ProductionPouringOrderRecord> pouringOrders = await _pouringOrderRecordRepository.GetListAsync();
        StringBuilder msg = new StringBuilder();
        IWorkbook? book = null;
        using (MemoryStream ms = new MemoryStream(excelData))
        {
            book = isXlsx ? new XSSFWorkbook(ms) : new HSSFWorkbook(ms);
            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                ISheet sheet = book.GetSheetAt(i);
                // Sheets named in this three-entry list are ignored. Every other sheet must match
                // a project's Name or ShortName, or it is logged and reported in the returned
                // text.
                if (!new string[] { "预应力张拉", "混凝土设计方量", "预应力材料" }.Contains(sheet.SheetName))
                {

                    var project = projectInfos.FirstOrDefault(c => c.Name == sheet.SheetName || c.ShortName == sheet.SheetName);
                    if (project != null)
                    {
                        var result = await DoSheetDataAsync(sheet, project, components, pouringOrders);
                        msg.Append(result);
                    }
                    else
                    {
                        Logger.LogError(sheet.SheetName);
                        msg.AppendLine($"【{sheet.SheetName}】不存在");
                    }
                }
            }
            book.Close();
        }
        return msg.ToString();
    }

    /// <summary>
    /// Nothing is written until the whole sheet has been read; then components are updated and new
    /// orders inserted in two calls. An exception on any row therefore means neither call is made
    /// for this sheet.
    /// </summary>
    private async Task<string> DoSheetDataAsync(ISheet sheet, ProjectInfo project, List<ProductionComponent> components, List<ProductionPouringOrderRecord> pouringOrders)
    {
        StringBuilder msg = new StringBuilder();
        // A fixed user id that is passed to every pouring order created here.
        var checkUserId = Guid.Parse("3a0c5a40-b76a-86db-bdf1-912792e12d1b");
        var rows = sheet.GetRowEnumerator();
        List<ProductionComponent> updateRecords = new List<ProductionComponent>();            
        List<ProductionPouringOrderRecord> pouringOrderInserts = new List<ProductionPouringOrderRecord>();
        int index = 0;
        while (rows.MoveNext())
        {
            // The first three enumerated rows are skipped. Because index is post-incremented, it
            // then equals the 1-based position of the current row among stored rows, and that
            // position becomes the pouring order suffix.
            if (index++ < 3)//补充绑扎，浇筑和蒸养的数据
                continue;
            IRow row = (IRow)rows.Current;
            string no = GetCellString(row, 3);
            if (!string.IsNullOrEmpty(no))
            {
                // A component matches when it belongs to this sheet's project and its No equals
                // the column-3 text, with or without either of two suffixes. The first match wins,
                // and unmatched numbers are logged, reported and skipped.
                var component = components.FirstOrDefault(c => c.ProjectId == project.Id && new string[] { no, no + "梁", no + "T梁" }.Contains(c.No));
                if (component == null)
                {
                    Logger.LogError("[{0}] {1} 不存在", project.Name, no);
                    msg.AppendLine($"[{project.Name}] {no} 不存在");
                    continue;
                }
                // Binding comes from column 12, form from column 13 and pouring from column 8.
                // Each end time starts equal to its start time.
                DateTime? bindingTime = GetDateTime(row, 12);//绑扎                    
                DateTime? bindingEndTime = bindingTime;
                DateTime? formTime = GetDateTime(row, 13);//装模
                DateTime? formEndTime = formTime;
                DateTime? pouringTime = GetDateTime(row, 8);//浇筑
                DateTime? pouringEndTime = pouringTime;
                DateTime? sprayTime = null;//蒸养
                DateTime? sprayEndTime = null;
                // Pouring falls back to binding, then to form. Once pouring is known it overrides
                // both, so all three steps share the pouring date, and planTime keeps that date
                // before the clock offsets below.
                if (pouringTime == null)
                {
                    if (bindingTime != null || formTime != null)
                    {
                        pouringTime = bindingTime == null ? formTime : bindingTime;
                    }
                }
                if (pouringTime != null)
                {
                    bindingTime = pouringTime;
                    formTime = pouringTime;
                }
                DateTime? planTime = pouringTime;
                // Each step gets a fixed hour plus random minutes and seconds; the upper bound of
                // Next is exclusive. Binding starts between 08:05 and 09:59, form between 12:05
                // and 13:59, and pouring between 16:05 and 16:59. For a pouring cell of 6 May at
                // midnight, pouring ends between 19:05 and 19:59. Spray curing then runs from the
                // same clock time on 7 May to 9 May.
                var random = new Random();
                if (bindingTime != null)
                {
                    bindingTime = ((DateTime)bindingTime).AddHours(8).AddMinutes(random.Next(5, 120)).AddSeconds(random.Next(0, 59));
                    bindingEndTime = bindingTime?.AddMinutes(105 + random.Next(0, 30)).AddSeconds(random.Next(0, 59));
                }

                if (formTime != null)
                {
                    formTime = ((DateTime)formTime).AddHours(12).AddMinutes(random.Next(5, 120)).AddSeconds(random.Next(0, 59));
                    formEndTime = formTime?.AddMinutes(105 + random.Next(0, 30)).AddSeconds(random.Next(0, 59));
                }
                if (pouringTime != null)
                {
                    pouringTime = ((DateTime)pouringTime).AddHours(16).AddMinutes(random.Next(5, 60)).AddSeconds(random.Next(0, 59));
                    pouringEndTime = pouringTime?.AddHours(3);
                    sprayTime = pouringEndTime?.AddHours(24);
                    sprayEndTime = sprayTime?.AddHours(48);
                }
                GetDateTime(row, 9);//装梁时间
                var shipTime = GetDateTime(row, 10);
                var outStorageTime = GetDateTime(row, 11);
                // In-storage is the day after the ship date in column 10. Without a ship date, it
                // is one month before the out-storage date in column 11.
                var inStorageTime = shipTime?.AddDays(1);
                if (outStorageTime != null && inStorageTime == null)
                    inStorageTime = ((DateTime)outStorageTime).AddMonths(-1);
                if (inStorageTime == null && outStorageTime != null)
                    inStorageTime = outStorageTime;
                // Any remaining gaps are filled backwards along the chain: spray from in-storage,
                // pouring from spray, form from pouring, binding from form, and plan from binding,
                // with end equal to start. A row with only an out-storage date of 10 June
                // therefore gets every step, and the plan, on 10 May.
                if (sprayTime == null && inStorageTime != null)
                {
                    sprayTime = inStorageTime;
                    sprayEndTime = inStorageTime;
                }
                if (pouringTime == null && sprayTime != null)
                {
                    pouringTime = sprayTime;
                    pouringEndTime = sprayTime;
                }
                if (formTime == null && pouringTime != null)
                {
                    formTime = pouringTime;
                    formEndTime = pouringTime;
                }
                if (bindingTime == null && formTime != null)
                {
                    bindingTime = formTime;
                    bindingEndTime = formTime;
                }
                if (planTime == null && bindingTime != null)
                {
                    planTime = bindingTime;
                }
                // Every flag is set from whether its time is non-null, so a step with no derivable
                // date is reset to not done. The weekly and monthly plans copy the plan.
                component.IsPlan = planTime != null;
                component.PlanTime = planTime;
                component.IsWeeklyPlan = component.IsPlan;
                component.WeeklyPlanTime = component.PlanTime;
                component.IsMonthlyPlan = component.IsPlan;
                component.MonthlyPlanTime = component.PlanTime;

                component.IsBinding = bindingTime != null;
                component.BindingTime = bindingTime;
                component.IsBindingEnd = bindingEndTime != null;
                component.BindingEndTime = bindingEndTime;

                component.IsFramework = formTime != null;
                component.FrameworkTime = formTime;
                component.IsFrameworkEnd = formEndTime != null;
                component.FrameworkEndTime = formEndTime;

                component.IsPouringOrder = pouringTime != null;
                component.PouringOrderTime = pouringTime;
                if (pouringTime != null)
                {
                    // A new order is numbered JZL-, then the pouring date as yyyyMMdd, then the
                    // row position; for example, JZL-20230506-4 for the first data row. The
                    // building name comes from column 1, and every state is set to UnDo.
                    var order = pouringOrders.FirstOrDefault(c => c.ComponentId == component.Id);
                    if (order == null)
                    {
                        DateTime pouringOrderTime = (DateTime)pouringTime;
                        //浇筑任务书
                        string orderno = $"JZL-{pouringOrderTime.ToString("yyyyMMdd")}-{index}";
                        string buildingName = GetCellString(row, 1);
                        order = new ProductionPouringOrderRecord(GuidGenerator.Create(),
                            CurrentTenant.Id,
                            orderno,
                            orderno,
                            pouringOrderTime, project.Id, Guid.Empty, Guid.Empty, component.Id, buildingName, "", "", 0,
                            state: ProductionPouringOrderCheckState.UnDo,
                            "",
                            ProductionPouringOrderCheckState.UnDo,
                            checkUserId, pouringOrderTime, "",
                            ProductionPouringOrderCheckState.UnDo,
                            checkUserId, "", pouringOrderTime, "",
                            blendState: ProductionPouringOrderCheckState.UnDo,
                            "管理员", false, ProductionPouringOrderStep.Add,
                            new Volo.Abp.Data.ExtraPropertyDictionary());
                        pouringOrderInserts.Add(order);
                    }
                }
                component.IsPouring = pouringTime != null;
                component.PouringTime = pouringTime;
                component.IsPouringEnd = pouringEndTime != null;
                component.PouringEndTime = pouringEndTime;

                component.IsSprayCuring = sprayTime != null;
                component.SprayCuringTime = sprayTime;
                component.IsSprayCuringEnd = sprayEndTime != null;
                component.SprayCuringEndTime = sprayEndTime;

                component.IsInStorage = inStorageTime != null;
                component.InStorageTime = inStorageTime;

                component.IsOutStorage = outStorageTime != null;
                component.OutStorageTime = outStorageTime;

                updateRecords.Add(component);
            }
        }

        await _repository.UpdateManyAsync(updateRecords);
        await _pouringOrderRecordRepository.InsertManyAsync(pouringOrderInserts);
        return msg.ToString();

    }

    /// <summary>
    /// Missing, blank, formula, boolean or error cells return null. A string equal to the literal
    /// below returns today's date. Other text has fixed substring replacements and dots turned into
    /// dashes before parsing with the current culture, so 2023.5.6 is parsed as 2023-5-6; text that
    /// still fails returns null. Numeric cells are read as Excel date serials.
    /// </summary>
    protected virtual DateTime? GetDateTime(IRow row, int cellnum)
    {
        ICell cell = row.GetCell(cellnum);
        if (cell == null) return null;
        if (cell.CellType == CellType.Blank) return null;
        if (cell.CellType == CellType.String)
        {
            if (cell.StringCellValue == "已架")
                return DateTime.Today;
            try
            {

                return Convert.ToDateTime(cell.StringCellValue.Replace("20223", "2023").Replace(".", "-"));
            }
            catch
            {
                return null;
            }

        }

        if (cell.CellType == CellType.Numeric)
            return cell.DateCellValue;
        return null;
    }

    /// <summary>
    /// Formula and boolean cells return their type name instead of a value. Numbers use the current
    /// culture, so 12.0 becomes 12.
    /// </summary>
    protected virtual string GetCellString(IRow row, int cellnum)
    {
        ICell cell = row.GetCell(cellnum);
        if (cell == null) return "";
        switch (cell.CellType)
        {
            case CellType.Blank: return "";
            case CellType.Numeric: return cell.NumericCellValue.ToString();
            case CellType.String: return cell.StringCellValue;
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
    /// An empty or null name returns Guid.Empty. Otherwise the project is matched by exact Name
    /// only. When there is no match, a project is created with the name as both Name and ShortName
    /// and today as its start date. It is inserted and added to the caller's list, so later calls
    /// with the same name reuse it.
    /// </summary>
    protected virtual async Task<Guid> GetProjectIdAsync(List<ProjectInfo> projects, string? name)
    {
        if (string.IsNullOrEmpty(name))
            return Guid.Empty;
        var project = projects.FirstOrDefault(x => x.Name == name);
        if (project == null)
        {
            project = ObjectMapper.Map<CreateUpdateProjectInfoDto, ProjectInfo>(
                    new CreateUpdateProjectInfoDto()
                    {
                        Name = name,
                        ShortName = name,
                        Description = "导入",
                        SysNo = "Default",
                        StartTime = DateTime.Today,
                    }
                    );
            project = await _projectInfoRepository.InsertAsync(project);
            projects.Add(project);
        }
        return project.Id;
    }

    /// <summary>
    /// 3.14159 times 100 rounds to 314, and dividing by 100 gives 3.14. A product outside the Int32
    /// range throws OverflowException.
    /// </summary>
    protected virtual double FormatDouble2(double value)
    {
        return Convert.ToInt32(value * 100) / 100d;
    }
}
