/*
 * Serves create, read, update and delete for inspection binding records, plus a joined listing and
 * a builder for a default record. GetInfoListAsync joins the CRUD query, which is narrowed by
 * component, with a separately filtered component query. It orders the rows by record time, counts
 * and pages them in the database, and then fills in project and unit project names in memory.
 * GetDefaultAsync prepares an unsaved record for a component and takes its position from the
 * planned pedestal only when a setting selects that source. The unit project and pedestal
 * repositories are resolved lazily when used, and the others come through the constructor.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Inspections.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using System.Linq.Dynamic.Core;
using Volo.Abp;
using Zalvotia.Ics.Production.Enums;
using Volo.Abp.Settings;
using Microsoft.Extensions.DependencyInjection;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.ProjectManagement.Projects;

namespace Zalvotia.Ics.Production.Inspections
{
    public class ProductionInspectionBindingAppService : CrudAppService<ProductionInspectionBinding, ProductionInspectionBindingDto, Guid, ProductionInspectionBindingGetListInput, CreateProductionInspectionBindingDto, UpdateProductionInspectionBindingDto>, IProductionInspectionBindingAppService
    {
        private readonly IProductionInspectionBindingRepository _repository;
        private readonly IProductionComponentRepository _componentRepository;
        private readonly IProjectInfoRepository _projectInfoRepository;

        public ProductionInspectionBindingAppService(IProductionInspectionBindingRepository repository
            , IProductionComponentRepository componentRepository
            , IProjectInfoRepository projectInfoRepository) : base(repository)
        {
            _repository = repository;
            _componentRepository = componentRepository;
            _projectInfoRepository = projectInfoRepository;
        }

        protected override async Task<IQueryable<ProductionInspectionBinding>> CreateFilteredQueryAsync(ProductionInspectionBindingGetListInput input)
        {
            var query = await base.CreateFilteredQueryAsync(input);
            // The filter applies only when ComponentId is given, so a null id leaves the base
            // query unfiltered.
            query = query.WhereIf(input.ComponentId != null, X => X.ComponentId == input.ComponentId);


            return query;
        }

        /// <summary>
        /// Builds the component side of the listing from the same input. Each filter applies only
        /// when its field is set, so an empty input matches every component. No and StraddleType
        /// match by substring, and the other fields match exactly.
        /// </summary>
        protected async Task<IQueryable<ProductionComponent>> CreateFilteredComponentQueryAsync(ProductionInspectionBindingGetListInput input)
        {
            var query = await _componentRepository.GetQueryableAsync();
            query = query.WhereIf(input.ProjectId != null, X => X.ProjectId == input.ProjectId);
            query = query.WhereIf(input.Type != null, X => X.Type == input.Type);
            query = query.WhereIf(!input.No.IsNullOrWhiteSpace(), X => X.No.Contains(input.No));
            query = query.WhereIf(input.BeamOrder != null, X => X.BeamOrder == input.BeamOrder);
            query = query.WhereIf(!input.StraddleType.IsNullOrWhiteSpace(), X => X.StraddleType.Contains(input.StraddleType));

            return query;


        }
        /// <summary>
        /// Resolved from the service provider each time the property is read, not injected through
        /// the constructor.
        /// </summary>
        private IUnitProjectRepository UnitProjectRepository => LazyServiceProvider.GetRequiredService<IUnitProjectRepository>();


        public virtual async Task<PagedResultDto<ProductionInspectionBindingInfoDto>> GetInfoListAsync(ProductionInspectionBindingGetListInput input)
        {
            var query = await CreateFilteredQueryAsync(input);
            var componentQuery = await CreateFilteredComponentQueryAsync(input);
           // This is an inner join, so a binding whose component is missing or filtered out by
           // componentQuery is dropped from both the page and the count. Both name fields start as
           // empty strings and are filled in after paging.
           var  queryInfo=from I in query 
                 join C in componentQuery 
                on I.ComponentId equals C.Id
                orderby I.RecordTime descending
                 select new ProductionInspectionBindingInfoDto()
                 {
                     Id=I.Id,
                     ComponentId=I.ComponentId,
                     RecordTime=I.RecordTime,
                     Position=I.Position,
                     State=I.State,
                     Remark=I.Remark,
                     Pile=C.Pile,
                     ProjectId=C.ProjectId,
                     ProjectName="",
                     UnitProjectId=C.UnitProjectId,
                     UnitProjectName="",
                     No=C.No,
                     StraddleType=C.StraddleType,
                     Length=C.Length,
                     BeamOrder=C.BeamOrder,
                     YZHP=C.YZHP,
                     SJJXZH=C.SJJXZH,
                     SJJDZH=C.SJJDZH,
                     XBJZ=C.XBJZ,
                     IsOutStorage=C.IsOutStorage,
                     IsOutStoragePlan=C.IsOutStoragePlan,
                     IsInStorage=C.IsInStorage,
                     IsSprayCuringEnd=C.IsSprayCuringEnd,
                     IsPouringEnd=C.IsPouringEnd,
                     IsPouringOrder=C.IsPouringOrder,
                     IsFrameworkEnd=C.IsFrameworkEnd,
                     IsBindingEnd=C.IsBindingEnd,
                     IsPlan=C.IsPlan,
                     ExtraProperties=C.ExtraProperties
                 };

            // The count runs over the whole joined query before paging. TotalCount therefore
            // reflects every match, while dtos holds only the requested page.
            var count = await _repository.AsyncExecuter.CountAsync(queryInfo);
            List<ProductionInspectionBindingInfoDto> dtos = await _repository.AsyncExecuter.ToListAsync(queryInfo.PageBy(input));
            if (dtos.Count > 0)
            {
                // Both lists are loaded only when the page has rows. All projects are loaded
                // unfiltered, but unit projects are limited to those whose SysNo is "Production".
                // A dto whose id matches none of them keeps its empty name.
                var projects = await _projectInfoRepository.GetListAsync();
                var unitProjects = await UnitProjectRepository.GetListAsync(p => p.SysNo == "Production");
                foreach (var dto in dtos)
                {
                    // Each dto scans the lists in memory, so a page of 10 rows scans the project
                    // list 10 times.
                    var project = projects.FirstOrDefault(c => c.Id == dto.ProjectId);
                    if (project != null)
                    {
                        dto.ProjectName = project.Name;
                    }
                    var unitProject = unitProjects.FirstOrDefault(x => x.Id == dto.UnitProjectId);
                    if (unitProject != null)
                    {
                        dto.UnitProjectName = unitProject.Name;
                    }


                }
            }

            return new PagedResultDto<ProductionInspectionBindingInfoDto>(count,dtos);
        }


        public virtual async Task<ProductionInspectionBindingDto> GetDefaultAsync(Guid componentId)
        {
            var pedestalRepository = LazyServiceProvider.GetRequiredService <IPrefabricationYardPedestalRepository>();
            // GetAsync throws when no component has this id, and this happens before the setting
            // is read.
            var component = await _componentRepository.GetAsync(componentId);
            string position = "";
            // Reads the position source as an int and falls back to the Componen value when the
            // setting is not set.
            var inspectionPositionFrom = await SettingProvider.GetAsync("Production.InspectionPositionFrom", (int)InspectionPositionFrom.Componen);
            if (inspectionPositionFrom == (int)InspectionPositionFrom.PourOrder)
            {
                // Only the PourOrder source looks up a pedestal. A null PlanPedestalId gives an
                // empty position, and an id with no pedestal makes GetAsync throw.
                position = component.PlanPedestalId == null ? "" : (await pedestalRepository.GetAsync(component.PlanPedestalId.Value)).Name;
            }
            else
            {
                position = "";  
            }
            

            // The record is returned without being saved. Its state defaults to QualityNormal, and
            // RecordTime uses the server's local clock.
            return new ProductionInspectionBindingDto()
            {
                ComponentId = componentId,
                State = ProductionInspectionState.QualityNormal,
                RecordTime=DateTime.Now,
                Position= position
            };
        }
    }
}
