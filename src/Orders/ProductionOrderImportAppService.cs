/*
 * Imports production order detail rows from an Excel workbook buffer into an existing order, along
 * with the component type info each row needs. ImportAsync loads the order, its current details
 * and the type infos of the order's part project. It reads every sheet through GetSheetRecord,
 * which reads fixed column positions with GetCellString and GetCellNumeric. For each row it finds
 * or creates a type info by BeamOrder, then inserts or updates the order detail with the same
 * BeamOrder. It returns the written BeamOrders joined by commas, or "0".
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Orders.Dtos;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Uow;
using Microsoft.Extensions.Logging;
using Volo.Abp.Data;

namespace Zalvotia.Ics.Production.Orders
{
    public class ProductionOrderImportAppService : ProductionAppService, IProductionOrderImportAppService
    {
        /// <summary>
        /// Repositories for the order header, its detail rows and the per-part-project component
        /// type infos that details point to.
        /// </summary>
        private readonly IProductionOrderRepository _orderRepository;
        private readonly IProductionOrderDetailRepository _orderDetailRepository;
        private readonly IProductionComponentTypeInfoRepository _typeInfoRepository;
        public ProductionOrderImportAppService(
            IProductionOrderRepository orderRepository,
            IProductionOrderDetailRepository orderDetailRepository,
            IProductionComponentTypeInfoRepository typeInfoRepository
            )
        {
            _orderRepository = orderRepository;
            _orderDetailRepository = orderDetailRepository;
            _typeInfoRepository = typeInfoRepository;
        }

        /// <summary>
        /// All inserts and updates below are made in this one unit of work.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<string> ImportAsync(byte[] excelBuffer, bool isXlsx, Guid orderId)
        {
            try
            {
                var order = await _orderRepository.GetAsync(orderId);

                // Loaded once; this list is the in-memory index that both the create/update split
                // and the later insert loop match against by BeamOrder.
                var details = await _orderDetailRepository.GetListAsync(_ => _.OrderId == orderId);
                var typeInfos = await _typeInfoRepository.GetListAsync(_ => _.PartProjectId == order.PartProjectId);

                using (MemoryStream ms = new MemoryStream(excelBuffer))
                {
                    IWorkbook oWorkbook;
                    // The caller picks the format; a buffer of the other format fails to open and
                    // the import throws the error message.
                    if (!isXlsx)
                        oWorkbook = new HSSFWorkbook(ms);//Excel 2007前版本
                    else
                        oWorkbook = new XSSFWorkbook(ms);//Excel 2007

                    List<CreateProductionOrderDetailDto> records = new List<CreateProductionOrderDetailDto>();
                    // Rows from every sheet are gathered, in sheet order, before anything is
                    // written.
                    for (int sheetNum = 0; sheetNum < oWorkbook.NumberOfSheets; sheetNum++)
                    {
                        ISheet sheet = oWorkbook.GetSheetAt(sheetNum);
                        records.AddRange(GetSheetRecord(sheet));
                    }

                    // Type infos are resolved for all rows first; detail writes happen afterwards
                    // in two passes, inserts before updates.
                    var createInputs = new List<CreateProductionOrderDetailDto>();
                    var updateInputs = new List<CreateProductionOrderDetailDto>();
                    foreach (var input in records)
                    {
                        Logger.LogInformation("input.BeamOrder = {0}", input.BeamOrder);
                        // Matching is exact string equality on BeamOrder.
                        var typeInfo = typeInfos.FirstOrDefault(c => c.BeamOrder == input.BeamOrder);
                        if (typeInfo == null)
                        {
                            typeInfo = ObjectMapper.Map<CreateProductionComponentTypeInfoDto, ProductionComponentTypeInfo>(
                                new CreateProductionComponentTypeInfoDto
                                {
                                    BeamOrder = input.BeamOrder,
                                    StraddleType = input.StraddleType,
                                    Remark = input.Remark,
                                    ProjectId = order.ProjectId,
                                    UnitProjectId = order.UnitProjectId,
                                    PartProjectId = order.PartProjectId
                                }
                            );
                            // A new type info takes the row's extra properties as a whole.
                            typeInfo.ExtraProperties = input.ExtraProperties;
                            typeInfo = await _typeInfoRepository.InsertAsync(typeInfo);
                            // Adding it to the local list makes a later row with the same
                            // BeamOrder reuse this type info instead of inserting a second one.
                            typeInfos.Add(typeInfo);
                        }else
                        {
                            // An existing type info gets only the row's keys set; keys the row
                            // lacks keep their stored values.
                            foreach (var property in input.ExtraProperties)
                            {
                                typeInfo.SetProperty(property.Key, property.Value);
                            }
                            await _typeInfoRepository.UpdateAsync(typeInfo);
                        }
                        input.OrderId = orderId;
                        // Checked against the details loaded at the start, so a BeamOrder that
                        // appears twice in the sheet and is new goes into createInputs twice.
                        var detail = details.FirstOrDefault(c => c.BeamOrder == input.BeamOrder);
                        input.TypeInfoId = typeInfo.Id;
                        if (detail == null)
                        {
                            createInputs.Add(input);
                        }
                        else
                        {
                            updateInputs.Add(input);
                        }
                    }

                    var successBeamOrderList = new List<string>();
                    foreach (var input in createInputs)
                    {
                        Logger.LogInformation("createInputs input.BeamOrder = {0}", input.BeamOrder);
                        // details grows at each insert, so a repeated new BeamOrder is inserted
                        // once and the second copy is skipped without being reported.
                        if (!details.Any(c => c.BeamOrder == input.BeamOrder))
                        {
                            var detail = ObjectMapper.Map<CreateProductionOrderDetailDto, ProductionOrderDetail>(input);
                            Logger.LogInformation("createInputs detail.TypeInfoId = {0}", detail.TypeInfoId);
                            detail = await _orderDetailRepository.InsertAsync(detail);
                            details.Add(detail);
                            successBeamOrderList.Add(detail.BeamOrder);
                        }
                    }

                    foreach (var input in updateInputs)
                    {
                        var detail = details.FirstOrDefault(c=>c.BeamOrder == input.BeamOrder);
                        // The row's values are mapped onto the tracked entity that was found, so
                        // its identity is kept.
                        detail = ObjectMapper.Map<UpdateProductionOrderDetailDto, ProductionOrderDetail>(input, detail);
                        Logger.LogInformation("updateInputs detail.TypeInfoId = {0}", detail.TypeInfoId);
                        // A detail whose mapped TypeInfoId is empty is neither saved nor listed in
                        // the result.
                        if (detail.TypeInfoId != Guid.Empty)
                        {
                            detail = await _orderDetailRepository.UpdateAsync(detail);
                            successBeamOrderList.Add(detail.BeamOrder);
                        }                      
                    }

                    // Example: inserting B1 and updating B2 returns "B1,B2"; a repeated update row
                    // lists its BeamOrder once per row.
                    return successBeamOrderList.Count > 0 ? successBeamOrderList.JoinAsString(",") : "0";
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing order or an unreadable workbook, is thrown with
                // its message, so the unit of work rolls back what the import wrote.
                throw new UserFriendlyException(e.Message, innerException: e);
            }
        }

        /// <summary>
        /// Turns one sheet into detail DTOs by column position. Column 0 is the straddle type, 1
        /// the BeamOrder, 2 the size text and 3 the count. Columns 4 to 10 become extra properties,
        /// and column 7 is also the Remark.
        /// </summary>
        protected virtual List<CreateProductionOrderDetailDto> GetSheetRecord(ISheet sheet)
        {
            var records = new List<CreateProductionOrderDetailDto>();
            var rows = sheet.GetRowEnumerator();
            // i counts the rows the enumerator returns, so the first returned row is the one
            // treated as the header.
            int i = 0;
            // Declared outside the loop so a value carries down to later rows of the same sheet;
            // each sheet starts again from empty.
            string straddleType = "";
            string chiCun = "";
            while (rows.MoveNext())
            {
                var row = (IRow)rows.Current;
                // LastCellNum is one past the last cell index, so rows spanning fewer than five
                // columns are skipped.
                if (i == 0 || row.LastCellNum < 5)
                {
                    i++;
                    continue;
                }
                i++;
                if (row.GetCell(1) == null)
                {
                    continue;
                }
                //处理骑吊 尺寸 有合并单元格的情况，
                if (row.GetCell(1).CellType == CellType.Blank)
                {
                    continue;
                }
                var beamOrder = GetCellString(row, 1);
                // Also skips a header row repeated further down the sheet.
                if (string.IsNullOrEmpty(beamOrder) || beamOrder.Trim() == "型号")
                {
                    continue;
                }
                // When column 0 is blank the previous row's straddle type is kept. For example, if
                // a merged cell holds a value only in its first row, the rows below reuse it.
                if (row.GetCell(0) != null && row.GetCell(0).CellType != CellType.Blank)
                {
                    straddleType = GetCellString(row, 0);
                }
                if (row.GetCell(2) != null && row.GetCell(2).CellType != CellType.Blank)
                {
                    chiCun = GetCellString(row, 2);
                }
                // Count, FangLiang and the three dimensions are read as numbers rounded to two
                // decimals. Text that does not parse throws and ends the whole import.
                var count = GetCellNumeric(row, 3);
                var fangLiang = GetCellNumeric(row, 4);
                var qiDiao = GetCellString(row, 5);
                var tong = GetCellString(row, 6);
                var teZheng = GetCellString(row, 7);
                var chiCunL = GetCellNumeric(row, 8);
                var chiCunW = GetCellNumeric(row, 9);
                var chiCunH = GetCellNumeric(row, 10);

                var input = new CreateProductionOrderDetailDto
                {
                    BeamOrder = beamOrder,
                    StraddleType = straddleType,
                    Remark = teZheng,
                    Count = Convert.ToInt32(count)
                }.SetProperty("FangLiang", fangLiang)
                .SetProperty("QiDiao", qiDiao)
                .SetProperty("Tong", tong)
                .SetProperty("TeZheng", teZheng)
                .SetProperty("ChiCun", chiCun)
                .SetProperty("ChiCunL", chiCunL)
                .SetProperty("ChiCunW", chiCunW)
                .SetProperty("ChiCunH", chiCunH);
                records.Add(input);
            }
            return records;
        }

        /// <summary>
        /// Returns "" for a missing or blank cell. A cell of any unhandled type, such as a boolean
        /// or error cell, returns the name of its type.
        /// </summary>
        protected virtual string GetCellString(IRow row, int cellnum)
        {
            var cell = row.GetCell(cellnum);
            if (cell == null || cell.CellType == CellType.Blank)
            {
                return "";
            }
            switch (cell.CellType)
            {
                case CellType.Blank:
                    return "";
                case CellType.Numeric:
                    // Numbers are formatted with the current culture's default ToString.
                    return cell.NumericCellValue.ToString();
                case CellType.String:
                    return cell.StringCellValue;
                // For a formula cell this reads the cached result.
                case CellType.Formula:
                    return cell.CachedFormulaResultType == CellType.Numeric ? cell.NumericCellValue.ToString() : cell.StringCellValue;
                default:
                    return cell.CellType.ToString();
            }
        }

        protected virtual double GetCellNumeric(IRow row, int cellnum)
        {
            var cell = row.GetCell(cellnum);
            try
            {
                if (cell != null)
                {
                    double value;
                    switch (cell.CellType)
                    {
                        case CellType.Numeric:
                        case CellType.Formula:
                            value = cell.NumericCellValue;
                            break;
                        case CellType.String:
                            value = Convert.ToDouble(cell.StringCellValue);
                            break;
                        default:
                            value = 0;
                            break;
                    }
                    // Every numeric result passes through the two-decimal rounding below.
                    return FormatDouble2(value);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Multiplies by 100, rounds to a whole number and divides back. For example, 12.3456 gives
        /// 1234.56, then 1235, then 12.35. Values whose hundredfold is beyond the int range throw
        /// OverflowException.
        /// </summary>
        protected virtual double FormatDouble2(double value)
        {
            return Convert.ToInt32(value * 100) / 100.00;
        }
    }
}
