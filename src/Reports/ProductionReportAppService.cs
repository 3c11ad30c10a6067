/*
 * Builds read-only production reports from components, pedestals, pedestal groups and project
 * records. Each method either aggregates in the database through a grouped projection or loads
 * rows and groups them in memory. It then fills display names by loading project, unit-project or
 * part-project lists and matching them by Id. The methods share only the injected repositories, so
 * they can be called in any order. Progress and cubic-metre figures are scaled by 100 or 10000,
 * converted to an integer and divided back, which keeps at most two decimal places.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Reports.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Dtos;
using System.Linq.Expressions;
using Volo.Abp;
using Zalvotia.Ics.PrefabricationYard.Depots;
using Volo.Abp.Settings;

namespace Zalvotia.Ics.Production.Reports
{
    /// <summary>
    /// Application service whose report methods each issue their own queries and return new DTO
    /// lists. No results are cached between calls.
    /// </summary>
    public class ProductionReportAppService : ProductionAppService, IProductionReportAppService
    {
        /// <summary>
        /// Repositories are assigned once in the constructor and only read afterwards. Every report
        /// method reads through them and none writes.
        /// </summary>
        private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
        private readonly IPrefabricationYardPedestalGroupRepository _pedestalGroupRepository;
        private readonly IProductionComponentRepository _componentRepository;
        private readonly IProjectInfoRepository _projectInfoRepository;
        private readonly IUnitProjectRepository _unitProjectRepository;
        private readonly IPartProjectRepository _partProjectRepository;

        public ProductionReportAppService(
            IPrefabricationYardPedestalRepository pedestalRepository,
            IPrefabricationYardPedestalGroupRepository pedestalGroupRepository,
            IProductionComponentRepository componentRepository,
            IProjectInfoRepository projectInfoRepository,
            IUnitProjectRepository unitProjectRepository,
            IPartProjectRepository partProjectRepository)
        {
            _pedestalRepository = pedestalRepository;
            _pedestalGroupRepository = pedestalGroupRepository;
            _componentRepository = componentRepository;
            _projectInfoRepository = projectInfoRepository;
            _unitProjectRepository = unitProjectRepository;
            _partProjectRepository = partProjectRepository;
        }

        /// <summary>
        /// 获取台座列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public virtual async Task<ListResultDto<ProductionPedestalDto>> GetPedestalListAsync(Guid groupId)
        {
            // Pedestals of one group in Index order, projected straight to DTOs. ProjectId and
            // ProjectName are not on the pedestal, so they start empty and are filled in two later
            // lookup passes.
            var query = (await _pedestalRepository.GetQueryableAsync())
                .Where(P => P.GroupId == groupId)
                .OrderBy(P => P.Index)
                .Select(P => new ProductionPedestalDto
                {
                    Name = P.Name,
                    State = P.State,
                    ComponentId = P.ComponentId,
                    ComponentCode = P.ComponentCode,
                });

            var dtos = await _pedestalRepository.AsyncExecuter.ToListAsync(query);
            // Project data can only come from a component, so the whole enrichment is skipped when
            // no pedestal in the group holds one.
            if (dtos.Where(c => c.ComponentId.HasValue).Any())
            {
                // GroupBy on the key leaves each distinct component id once, so a component
                // referenced by several pedestals is fetched only once.
                var componentIdArr = dtos.Where(c => c.ComponentId.HasValue)
                .GroupBy(c => c.ComponentId).Select(g => g.Key);
                var components = await _componentRepository.GetListAsync(_ => componentIdArr.Contains(_.Id));
                foreach (var dto in dtos.Where(c => c.ComponentId.HasValue))
                {
                    // If a referenced component no longer exists, the pedestal keeps a null
                    // ProjectId and is left out of the project lookup below.
                    var component = components.FirstOrDefault(c => c.Id == dto.ComponentId);
                    if (component != null)
                    {
                        dto.ProjectId = component.ProjectId;
                    }
                }

                // This check sits inside the component branch because ProjectId is only ever set
                // from a component in the loop above.
                if (dtos.Where(c => c.ProjectId.HasValue).Any())
                {
                    var projectIdArr = dtos.Where(c => c.ProjectId.HasValue)
                   .GroupBy(c => c.ProjectId).Select(g => g.Key);
                    var projectInfos = await _projectInfoRepository.GetListAsync(_ => projectIdArr.Contains(_.Id));
                    foreach (var dto in dtos.Where(c => c.ProjectId.HasValue))
                    {
                        // A project id with no matching record leaves ProjectName null rather than
                        // failing.
                        var projectInfo = projectInfos.FirstOrDefault(c => c.Id == dto.ProjectId);
                        if (projectInfo != null)
                        {
                            dto.ProjectName = projectInfo.Name;
                        }
                    }
                }
            }

            return new ListResultDto<ProductionPedestalDto>(dtos);
        }

        public virtual async Task<ListResultDto<ProductionTimeCountReportDto>> GetPedestalMonthlyCountListAsync(string type)
        {
            // Only planned components of the requested type are counted. The filter is built once
            // and narrowed per month below.
            var componentQueryable = (await _componentRepository.GetQueryableAsync())
                .Where(_ => _.Type == type && _.IsPlan);

            var dtos = new List<ProductionTimeCountReportDto>();

            // The window starts on the first day of the current month one year back. The loop
            // stops at today, so it yields 13 monthly entries, or 12 when today is the first of
            // the month, because that month's start is not before today.
            var startTime = new DateTime(DateTime.Today.Year - 1, DateTime.Today.Month, 1);
            while (startTime < DateTime.Today)
            {
                // Each month runs its own count query over the half-open range [start, start + 1
                // month). The count is awaited before startTime moves on, so the captured variable
                // still holds this month's value when the query runs.
                dtos.Add(new ProductionTimeCountReportDto
                {
                    Time = startTime,
                    Count = await _componentRepository.AsyncExecuter.CountAsync(componentQueryable
                    .Where(_ => _.PlanTime >= startTime && _.PlanTime < startTime.AddMonths(1)))
                });

                startTime = startTime.AddMonths(1);
            }

            return new ListResultDto<ProductionTimeCountReportDto>(dtos);
        }

        //GetPedestalAreaReportAsync
        public virtual async Task<ListResultDto<ProductionPedestalAreaReportDto>> GetPedestalAreaReportAsync(Guid areaId)
        {
            // Lists the pedestal groups of one area. Usage is then computed in memory from the
            // full pedestal list, which is loaded without a filter.
            var groupQueryable = (await _pedestalGroupRepository.GetQueryableAsync());
            var query = groupQueryable.Where(_ => _.AreaId == areaId).Select(_ => new ProductionPedestalAreaReportDto
            {
                GroupId = _.Id,
                Name = _.Name
            });
            var pedestals = await _pedestalRepository.GetListAsync();
            var dtos = await _pedestalGroupRepository.AsyncExecuter.ToListAsync(query);
            foreach (var dto in dtos)
            {
                // The sequence is deferred and re-enumerated by each of the three counts below.
                var temps = pedestals.Where(c => c.GroupId == dto.GroupId);
                // Each pedestal counts as two slots, one per component field. For example, three
                // pedestals where one holds both components and one holds only the first give
                // Count 6 and UseCount 3.
                dto.Count = temps.Count() * 2;
                dto.UseCount = temps.Where(c => c.ComponentId.HasValue).Count() + temps.Where(c => c.ComponentId2.HasValue).Count();

            }
            return new ListResultDto<ProductionPedestalAreaReportDto>(dtos);
        }

        /// <summary>
        /// GetProductionPedestalCountListAsync
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ListResultDto<ProductionPedestalAreaReportDto>> GetProductionPedestalCountListAsync()
        {
            // Only production pedestals are included, grouped and counted in the database. Unlike
            // the area report, Count here is one per pedestal and UseCount checks only the first
            // component field.
            var query = (await _pedestalRepository.GetQueryableAsync()).Where(_ => _.PedestalType == PedestalType.Production)
                .GroupBy(p => p.GroupId)
                .Select(g => new ProductionPedestalAreaReportDto
                {
                    GroupId = g.Key,
                    Count = g.Count(),
                    UseCount = g.Where(_ => _.ComponentId != null).Count()
                });

            var dtos = await _pedestalRepository.AsyncExecuter.ToListAsync(query);
            // A group with no production pedestals produces no row. A row whose group record is
            // missing keeps a null Name.
            var groups = await _pedestalGroupRepository.GetListAsync();

            foreach (var dto in dtos)
            {
                var groupInfo = groups.FirstOrDefault(c => c.Id == dto.GroupId);
                if (groupInfo != null)
                {
                    dto.Name = groupInfo.Name;
                }
            }

            return new ListResultDto<ProductionPedestalAreaReportDto>(dtos);
        }

        /// <summary>
        /// 获取项目进度列表
        /// </summary>
        /// <returns></returns>
        public virtual async Task<ListResultDto<ProjectProgressDto>> GetProjectProgressListAsync()
        {
            var componentQueryable = await _componentRepository.GetQueryableAsync();

            // One row per ProjectId over all components. The pouring-end figure here counts the
            // spray-curing-end flag, not a pouring flag.
            var query = componentQueryable.GroupBy(T => T.ProjectId).Select(G => new ProjectProgressDto
            {
                ProjectId = G.Key,
                Count = G.Count(),
                InStorageCount = G.Where(_ => _.IsInStorage).Count(),
                PouringEndCount = G.Where(_ => _.IsSprayCuringEnd).Count()
            });

            var dtos = await _componentRepository.AsyncExecuter.ToListAsync(query);
            var projectInfos = await _projectInfoRepository.GetListAsync();
            foreach (var dto in dtos)
            {
                // A group always has at least one member, so this guard only prevents division by
                // zero. Progress is PouringEndCount / Count as a percentage: 3 of 8 gives 30000 /
                // 8 = 3750, then 37.5.
                if (dto.Count > 0)
                {
                    dto.Progress = Convert.ToInt32(dto.PouringEndCount * 10000 / dto.Count) / 100.0;
                }
                var projectInfo = projectInfos.FirstOrDefault(c => c.Id == dto.ProjectId);
                if (projectInfo != null)
                {
                    dto.ProjectName = projectInfo.Name;
                }
            }

            List<ProjectProgressDto> sortedDtos = new List<ProjectProgressDto>();
            // Most advanced projects come first. Rows whose project name was not found are still
            // included.
            sortedDtos.AddRange(dtos.OrderByDescending(c => c.Progress));

            return new ListResultDto<ProjectProgressDto>(sortedDtos);
        }

        //GetProjectCountListAsync
        public virtual async Task<ListResultDto<ProjectCountListDto>> GetProjectCountListAsync(ProjectCountListRequestDto input)
        {
            // The optional ProjectId filter is applied before grouping. Each row is one
            // combination of project, unit project, part project and straddle type, with a count
            // per lifecycle flag.
            var query = (await _componentRepository.GetQueryableAsync()).WhereIf(input.ProjectId != null, _ => _.ProjectId == input.ProjectId)
                .GroupBy(T => new { T.ProjectId, T.UnitProjectId, T.PartProjectId, T.StraddleType })
                .Select(G => new ProjectCountListDto
                {
                    ProjectId = G.Key.ProjectId,
                    UnitProjectId = G.Key.UnitProjectId,
                    PartProjectId = G.Key.PartProjectId,
                    StraddleType = G.Key.StraddleType,
                    AllCount = G.Count(),
                    PlanCount = G.Where(_ => _.IsPlan).Count(),
                    PouringOrderCount = G.Where(_ => _.IsPouringOrder).Count(),
                    PouringEndCount = G.Where(_ => _.IsPouringEnd).Count(),
                    InStorageCount = G.Where(_ => _.IsInStorage).Count(),
                    OutStorageCount = G.Where(_ => _.IsOutStorage).Count(),
                });

            var dtos = await _componentRepository.AsyncExecuter.ToListAsync(query);

            // Name lookups only consider records whose SysNo is "Production". A row whose ids
            // point to records of another system keeps null names.
            var projects = await _projectInfoRepository.GetListAsync(_ => _.SysNo == "Production");
            var unitProject = await _unitProjectRepository.GetListAsync(_ => _.SysNo == "Production");
            var partProject = await _partProjectRepository.GetListAsync(_ => _.SysNo == "Production");
            foreach (var dto in dtos)
            {
                //赋值项目名称
                var projectInfo = projects.FirstOrDefault(c => c.Id == dto.ProjectId);
                if (projectInfo != null)
                {
                    dto.ProjectName = projectInfo.Name;
                }
                //赋值子项目名称
                if (dto.UnitProjectId != null)
                {
                    var unitInfo = unitProject.FirstOrDefault(c => c.Id == dto.UnitProjectId);
                    if (unitInfo != null)
                    {
                        dto.UnitProjectName = unitInfo.Name;
                    }
                }
                if (dto.PartProjectId != null)
                {
                    var partInfo = partProject.FirstOrDefault(c => c.Id == dto.PartProjectId);
                    if (partInfo != null)
                    {
                        dto.PartProjectName = partInfo.Name;
                    }
                }

                //计算赋值进度
                if (dto.AllCount > 0)
                {
                    // Same two-decimal percentage as the project progress report. For example, 1
                    // poured of 4 gives 2500, then 25.
                    dto.Progress = Convert.ToInt32((dto.PouringEndCount * 10000) / dto.AllCount) / 100.0;
                }
                else
                {
                    dto.Progress = 0;
                }
            }

            List<ProjectCountListDto> sortedDtos = new List<ProjectCountListDto>();

            // LINQ to Objects OrderBy is stable and each call re-sorts the whole sequence, so the
            // last call is the primary key. The result is ordered by ProjectId, then
            // UnitProjectId, then PartProjectId, and by descending Progress only within equal ids.
            sortedDtos.AddRange(dtos.OrderByDescending(c => c.Progress).OrderBy(c => c.PartProjectId).OrderBy(c => c.UnitProjectId).OrderBy(c => c.ProjectId));
            return new ListResultDto<ProjectCountListDto>(sortedDtos);
        }

        /// <summary>
        /// 获取总数
        /// </summary>
        /// <returns></returns>
        public virtual async Task<GetTotlaCountDto> GetTotlaCountAsync()
        {
            var componentQueryable = await _componentRepository.GetQueryableAsync();

            // Components are grouped by TenantId and only the first group returned is used. If
            // rows of more than one tenant are visible, the totals are those of a single tenant,
            // and which one is not fixed by any ordering.
            var query = componentQueryable.GroupBy(T => T.TenantId).Select(G => new GetTotlaCountDto
            {
                AllCount = G.Count(),
                PlanCount = G.Where(_ => _.IsPlan).Count(),
                PouringOrderCount = G.Where(_ => _.IsPouringOrder).Count(),
                InStorageCount = G.Where(_ => _.IsInStorage).Count(),
                OutStorageCount = G.Where(_ => _.IsOutStorage).Count(),
            });

            var dto = await _componentRepository.AsyncExecuter.FirstOrDefaultAsync(query);
            // With no component rows the query yields null, and a DTO with default counts is
            // returned instead.
            return dto ?? (new GetTotlaCountDto());
        }

        //GetMonthlyListAsync
        public virtual async Task<List<ProductionReportMonthlyDto>> GetMonthlyListAsync(ProductionReportMonthlyRequestDto input)
        {
            // A component is included if at least one event lies in [StartDate, EndDate). The
            // binding clause tests BindingTime against the start and BindingEndTime against the
            // end.
            var componentQueryable = (await _componentRepository.GetQueryableAsync())
            .WhereIf(input.ProjectId != null, _ => _.ProjectId == input.ProjectId)
            .Where(x => (x.PlanTime >= input.StartDate && x.PlanTime < input.EndDate)
                || (x.BindingTime >= input.StartDate && x.BindingEndTime < input.EndDate)
                || (x.InStorageTime >= input.StartDate && x.InStorageTime < input.EndDate)
                || (x.OutStorageTime >= input.StartDate && x.OutStorageTime < input.EndDate));

            // The group key adds BeamOrder to the keys of the project count report. Count is the
            // number of components admitted by the filter above, while each event count only
            // includes events inside the window.
            var query = componentQueryable.GroupBy(x => new
            {
                x.ProjectId,
                x.UnitProjectId,
                x.PartProjectId,
                x.StraddleType,
                x.BeamOrder
            }).Select(g => new ProductionReportMonthlyDto
            {
                ProjectId = g.Key.ProjectId,
                UnitProjectId = g.Key.UnitProjectId,
                PartProjectId = g.Key.PartProjectId,
                StraddleType = g.Key.StraddleType,
                BeamOrder = g.Key.BeamOrder,
                Count = g.Count(),
                PlanRecordCount = g.Where(_ => _.PlanTime >= input.StartDate && _.PlanTime < input.EndDate).Count(),
                PouringCount = g.Where(_ => _.PouringEndTime >= input.StartDate && _.PouringEndTime < input.EndDate).Count(),
                InStorageCount = g.Where(_ => _.InStorageTime >= input.StartDate && _.InStorageTime < input.EndDate).Count(),
                OutStorageCount = g.Where(_ => _.OutStorageTime >= input.StartDate && _.OutStorageTime < input.EndDate).Count()

            }).OrderBy(_ => _.ProjectId).ThenBy(_ => _.UnitProjectId).ThenBy(_ => _.PartProjectId).ThenBy(_ => _.BeamOrder);

            // The query is run synchronously with ToList rather than through AsyncExecuter like
            // the other methods.
            var result = query.ToList();

            var projects = await _projectInfoRepository.GetListAsync();
            var unitProject = await _unitProjectRepository.GetListAsync();
            var partProject = await _partProjectRepository.GetListAsync();


            foreach (var item in result)
            {
                // Missing lookups yield an empty string instead of null, so every name field is
                // set.
                item.ProjectName = projects.FirstOrDefault(_ => _.Id == item.ProjectId)?.Name ?? "";
                item.PartProjectName = partProject.FirstOrDefault(_ => _.Id == item.PartProjectId)?.Name ?? "";
                item.UnitProjectName = unitProject.FirstOrDefault(_ => _.Id == item.UnitProjectId)?.Name ?? "";
            }


            return result;
        }
        //GetProgressListAsync
        public virtual async Task<List<ProductionReportProgressDto>> GetProgressListAsync(ProductionReportMonthlyRequestDto input)
        {
            // Loads every component, or those of one project, into memory, because GetProperty on
            // the extra properties is evaluated per entity.
            var componentQueryable = (await _componentRepository.GetQueryableAsync())
            .WhereIf(input.ProjectId != null, _ => _.ProjectId == input.ProjectId);

            var components = await _componentRepository.AsyncExecuter.ToListAsync(componentQueryable);

            // Rows are per project, unit project and beam order. LastCount counts components
            // poured before the window, NowCount those poured before its end, and NowCompleteCount
            // those poured inside it. A null PouringEndTime makes every comparison false, so
            // unpoured components count only toward TotelCount.
            var result = components.GroupBy(x => new
            {
                x.ProjectId,
                x.UnitProjectId,
                x.BeamOrder
            }).Select(g => new ProductionReportProgressDto
            {
                ProjectId = g.Key.ProjectId,
                UnitProjectId = g.Key.UnitProjectId,
                BeamOrder = g.Key.BeamOrder,
                TotelCount = g.Count(),
                LastCount = g.Count(c => c.PouringEndTime < input.StartDate),
                NowCount = g.Count(c => c.PouringEndTime < input.EndDate),
                NowCompleteCount = g.Count(c => c.PouringEndTime >= input.StartDate && c.PouringEndTime < input.EndDate),
                CubicMeter = g.Max(c => c.GetProperty("FangLiang", 0f)),
            }).Where(c => c.NowCompleteCount > 0).OrderBy(c => c.ProjectId).ThenBy(c => c.UnitProjectId).ThenBy(c => c.PartProjectId).ThenBy(c => c.BeamOrder)
            .ToList();


            var projects = await _projectInfoRepository.GetListAsync();
            var unitProject = await _unitProjectRepository.GetListAsync();
            foreach (var item in result)
            {
                item.ProjectName = projects.FirstOrDefault(x => x.Id == item.ProjectId)?.Name ?? "";
                item.UnitProjectName = unitProject.FirstOrDefault(x => x.Id == item.UnitProjectId)?.Name ?? "";
                // Volume for the window is the per-component value times NowCompleteCount, kept to
                // two decimals. For example, 1.5 × 3 gives 450, then 4.5.
                item.TotalCubicMeter = Convert.ToInt32(item.CubicMeter * item.NowCompleteCount * 100) / 100.0f;
            }
            return result;
        }

        //GetMonthlyStatementListAsync
        public virtual async Task<List<ProductionReportMonthlyStatementDto>> GetMonthlyStatementListAsync(ProductionReportMonthlyRequestDto input)
        {
            // Only components whose pouring ended inside [StartDate, EndDate) are loaded, so every
            // group below has at least one completion in the window.
            var componentQueryable = (await _componentRepository.GetQueryableAsync())
            .Where(c => c.PouringEndTime >= input.StartDate && c.PouringEndTime < input.EndDate)
            .WhereIf(input.ProjectId != null, _ => _.ProjectId == input.ProjectId);

            var components = await _componentRepository.AsyncExecuter.ToListAsync(componentQueryable);

            var result = components.GroupBy(x => new
            {
                x.ProjectId,
                x.UnitProjectId,
                x.PartProjectId,
                x.StraddleType,
                x.BeamOrder
            }).Select(g => new ProductionReportMonthlyStatementDto
            {
                ProjectId = g.Key.ProjectId,
                UnitProjectId = g.Key.UnitProjectId,
                PartProjectId = g.Key.PartProjectId,
                StraddleType = g.Key.StraddleType,
                BeamOrder = g.Key.BeamOrder,
                CubicMeter = g.Max(c => c.GetProperty("FangLiang", 0f)),
            }).OrderBy(c => c.ProjectId).ThenBy(c => c.UnitProjectId).ThenBy(c => c.BeamOrder)
            .ToList();


            var projects = await _projectInfoRepository.GetListAsync();
            var unitProject = await _unitProjectRepository.GetListAsync();
            foreach (var item in result)
            {
                item.ProjectName = projects.FirstOrDefault(x => x.Id == item.ProjectId)?.Name ?? "";
                item.UnitProjectName = unitProject.FirstOrDefault(x => x.Id == item.UnitProjectId)?.Name ?? "";
                item.CompletedList = new();
                // Re-selects this group's components by all five key fields from the loaded list.
                // This is a scan of the whole list for each row.
                var temps = components.Where(c => c.ProjectId == item.ProjectId && c.UnitProjectId == item.UnitProjectId && c.PartProjectId == item.PartProjectId && c.StraddleType == item.StraddleType && c.BeamOrder == item.BeamOrder);
                // One entry per day starting at StartDate, including its time of day, until
                // EndDate is reached. A 30-day window gives 30 entries.
                var tempDay = input.StartDate;
                while (tempDay < input.EndDate)
                {
                    // Each bucket covers [day, day + 1). The buckets together cover the whole
                    // window, and components were already limited to it, so the sum below equals
                    // the group's size.
                    var qty = temps.Where(c => c.PouringEndTime >= tempDay && c.PouringEndTime < tempDay.AddDays(1)).Count();
                    item.CompletedList.Add(qty);
                    tempDay = tempDay.AddDays(1);
                }
                item.TotalCompleted = item.CompletedList.Sum(c => c);
                // Same two-decimal volume calculation as the progress report, using the day-bucket
                // total.
                item.TotalCubicMeter = Convert.ToInt32(item.CubicMeter * item.TotalCompleted * 100) / 100.0f;
            }
            return result;
        }

        public virtual async Task<List<ProductionReportYearlyStatementDto>> GetYearlyStatementListAsync(ProductionReportMonthlyRequestDto input)
        {
            // No date filter is applied here. All components, or those of one project, are loaded
            // so that LastCount can include pours before the window.
            var componentQueryable = (await _componentRepository.GetQueryableAsync())
            .WhereIf(input.ProjectId != null, _ => _.ProjectId == input.ProjectId);

            var components = await _componentRepository.AsyncExecuter.ToListAsync(componentQueryable);

            // Rows are keyed only by straddle type and beam order, so equal beam orders from
            // different projects are merged. LastCount is the number poured before StartDate.
            var result = components.GroupBy(x => new
            {
                x.StraddleType,
                x.BeamOrder,
            }).Select(g => new ProductionReportYearlyStatementDto
            {
                StraddleType = g.Key.StraddleType,
                BeamOrder = g.Key.BeamOrder,
                CubicMeter = g.Max(c => c.GetProperty("FangLiang", 0f)),
                AllCount = g.Count(),
                LastCount = g.Count(c => c.PouringEndTime < input.StartDate),
            }).OrderBy(c => c.BeamOrder).ToList();

            foreach (var item in result)
            {
                item.CompletedList = new();
                var temps = components.Where(c => c.StraddleType == item.StraddleType && c.BeamOrder == item.BeamOrder);
                // Monthly buckets start at StartDate and advance with AddMonths, so a one-year
                // window beginning on a month's first day gives 12 entries. If EndDate is not a
                // whole number of months after StartDate, the last bucket still spans a full month
                // and counts pours past EndDate.
                var tempTime = input.StartDate;
                while (tempTime < input.EndDate)
                {
                    var qty = temps.Where(c => c.PouringEndTime >= tempTime && c.PouringEndTime < tempTime.AddMonths(1)).Count();
                    item.CompletedList.Add(qty);
                    tempTime = tempTime.AddMonths(1);
                }
                item.TotalCompleted = item.CompletedList.Sum(c => c);
                // TotalCompleted sums the monthly buckets, and the volume is the per-component
                // value times that total, kept to two decimals.
                item.TotalCubicMeter = Convert.ToInt32(item.CubicMeter * item.TotalCompleted * 100) / 100.0f;
            }

            return result;
        }

    }
}
