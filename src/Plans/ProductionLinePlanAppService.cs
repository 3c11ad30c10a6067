/*
 * Manages production line plans, which assign an ordered, comma-separated set of production
 * components to a pedestal, through ABP's generic CRUD pipeline with permission-checked get, list,
 * create, update and delete. Creation first lets the base pipeline map and insert the plan, with
 * MapToEntityAsync filling in each component's code. It then marks the pedestal as holding a
 * component plan and stamps every listed component with the plan, pedestal, time and position. The
 * read paths map entities to DTOs and add the pedestal name, and GetComponentListAsync expands a
 * stored plan back into component DTOs in stored order.
 */
using Zalvotia.Ics.Production.Components;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.Plans.Dtos;
using Zalvotia.Ics.PrefabricationYard.Enums;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Zalvotia.Ics.PrefabricationYard.Productions;
using Volo.Abp.Caching;
using Microsoft.Extensions.Localization;
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Features;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectExtending;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Settings;
using Volo.Abp.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Guids;

namespace Zalvotia.Ics.Production.Plans
{
    public class ProductionLinePlanAppService : CrudAppService<ProductionLinePlan, ProductionLinePlanDto, Guid, ProductionLinePlanGetListInput, CreateProductionLinePlanDto, UpdateProductionLinePlanDto>, IProductionLinePlanAppService
    {
        private readonly IProductionLinePlanRepository _repository;
        private readonly IProductionPlanAppService _planService;
        private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
        private readonly IProductionComponentRepository _componentRepository;
        private readonly IProductionComponentAppService _componentService;
        private readonly IPrefabricationYardProductionTypeRepository _productionTypeRepository;

        /// <summary>
        /// Reading a single plan or a list uses the base permission, while create, update and
        /// delete each need their own child permission, which the base class checks before the
        /// operation.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "Production.ProductionLinePlan";
        protected override string GetListPolicyName { get; set; } = "Production.ProductionLinePlan";
        protected override string CreatePolicyName { get; set; } = "Production.ProductionLinePlan.Create";
        protected override string UpdatePolicyName { get; set; } = "Production.ProductionLinePlan.Update";
        protected override string DeletePolicyName { get; set; } = "Production.ProductionLinePlan.Delete";       


        public ProductionLinePlanAppService(IProductionLinePlanRepository repository, IProductionPlanAppService planService,
            IPrefabricationYardPedestalRepository pedestalRepository, IProductionComponentRepository componentRepository,
            IProductionComponentAppService componentService, 
            IPrefabricationYardProductionTypeRepository productionTypeRepository) : base(repository)
        {
            // Makes L resolve the error messages thrown below from ProductionResource.
            LocalizationResource = typeof(ProductionResource);

            _repository = repository;
            _planService = planService;
            _pedestalRepository = pedestalRepository;
            _componentRepository = componentRepository;
            _componentService = componentService;
            _productionTypeRepository = productionTypeRepository;
        }

        protected override async Task<IQueryable<ProductionLinePlan>> CreateFilteredQueryAsync(ProductionLinePlanGetListInput input)
        {
            // The filters add up, and each applies only when its input is set. The component
            // filter is a substring test on the stored comma-separated id string, so a single id
            // matches any plan that contains it, and a partial id matches too.
            var query = (await base.CreateFilteredQueryAsync(input))
                .WhereIf(input.PedestalId.HasValue, x => x.PedestalId == input.PedestalId)
                .WhereIf(input.PlanTime.HasValue, x => x.PlanTime == input.PlanTime) 
                .WhereIf(!input.ComponentIdArr.IsNullOrWhiteSpace(), x => x.ComponentIdArr.Contains(input.ComponentIdArr));

            return query;
        }
        protected override async Task<ProductionLinePlan> MapToEntityAsync(CreateProductionLinePlanDto createInput)
        {
            var productionLinePlan = await base.MapToEntityAsync(createInput);

            // Entries are neither trimmed nor filtered, so an empty entry, such as one after a
            // trailing comma, reaches Guid.Parse, which throws FormatException.
            // GetComponentListAsync instead drops empty entries.
            var ids = productionLinePlan.ComponentIdArr.Split(',');
            
            var codeList = new List<string>();

            foreach (var id in ids) 
            {
                // GetAsync throws when no component has the id, so an unknown id stops the create
                // before the plan is inserted.
                var component = await _componentRepository.GetAsync(Guid.Parse(id));
                
                codeList.Add(component.No);                
            }

            // Codes keep the id order: ids "A,B" whose components have No "C-1" and "C-2" give
            // "C-1,C-2".
            productionLinePlan.ComponentCodeArr = string.Join(",", codeList);

            return productionLinePlan;
        }

        public async override Task<ProductionLinePlanDto> CreateAsync(CreateProductionLinePlanDto input)
        {
            // Both checks run before the base create, so a plan without components or without a
            // pedestal is never inserted.
            if (string.IsNullOrEmpty(input.ComponentIdArr)) 
            {
                throw new UserFriendlyException(L["ProductionLinePlanComponentIdArrCanNotBeEmpty"]);
            }


            if(!input.PedestalId.HasValue)
                throw new UserFriendlyException(L["ProductionComponentPlanPedestalIdCanNoEmpty"]);


            // The base create calls MapToEntityAsync above, inserts the plan and returns its DTO,
            // whose ComponentIdArr is enumerated below as component ids.
            var plan = await base.CreateAsync(input);

            // 更新构件的计划状态

            if (plan.ComponentIdArr != null && plan.ComponentIdArr.Length > 0)
            {

                var typeCode = "";

                if (plan.PedestalId != null)
                {
                    var pedestal = await _pedestalRepository.GetAsync(plan.PedestalId.Value);

                    // The pedestal records the line plan's id rather than a component id, along
                    // with the joined component codes, and its state moves to ComponentPlan.
                    pedestal.ComponentId = plan.Id;
                    if (plan.ComponentCodeArr != null)
                        pedestal.ComponentCode = string.Join(',', plan.ComponentCodeArr);

                    pedestal.State = PrefabricationYardPedestalState.ComponentPlan;

                    // The pedestal's production type code becomes each component's Type, and
                    // without a type the components get an empty string.
                    if (pedestal.ProductionTypeId != null)
                    {
                        var prodType = await _productionTypeRepository.GetAsync(pedestal.ProductionTypeId.Value);

                        if(prodType!=null) 
                            typeCode = prodType.Code;
                    }

                }

                // Components are collected and written in a single UpdateManyAsync only after
                // every one has passed both checks, so one failing component leaves all the listed
                // components unchanged.
                var updateList = new List<ProductionComponent>();
                var index = 0;
                foreach (var id in plan.ComponentIdArr) 
                {
                    var component = await _componentRepository.GetAsync(id);

                    // A component that is already planned or already in storage cannot join
                    // another plan, and the message names its No.
                    if (component.IsPlan)
                        throw new UserFriendlyException(L["ProductionComponentPlanCheckIsPlan",component.No]);

                    if(component.IsInStorage)
                        throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage",component.No]);

                    component.Type=typeCode;
                    component.IsPlan = true;
                    component.PlanTime = input.PlanTime;
                    component.PlanRemark = "";
                    // PlanPedestalId and PedestalId both take the requested pedestal.
                    component.PlanPedestalId = input.PedestalId;
                    component.PedestalId = input.PedestalId;
                    component.LinePlanId = plan.Id;
                    // Positions follow list order from zero, so three ids get LinePlanIndex 0, 1
                    // and 2.
                    component.LinePlanIndex = index++;
                    updateList.Add(component);
                }
                
                await _componentRepository.UpdateManyAsync(updateList);
            }

            return plan;
        }

        protected override async Task<List<ProductionLinePlanDto>> MapToGetListOutputDtosAsync(List<ProductionLinePlan> entities)
        {
            //脱模
            var pedestals = await _pedestalRepository.GetListAsync(_ => _.PedestalType == PrefabricationYardPedestalType.DemoldingPedestal);

            var dtos = ObjectMapper.Map<List<ProductionLinePlan>, List<ProductionLinePlanDto>>(entities);

            foreach (var dto in dtos)
            {
                if (dto.PedestalId.HasValue)
                {
                    var pedestal = pedestals.FirstOrDefault(c => c.Id == dto.PedestalId.Value);
                    if (pedestal != null)
                    {
                        dto.PedestalName = pedestal.Name;
                    }
                }
            }

            return dtos;
        }


        protected override async Task<ProductionLinePlanDto> MapToGetOutputDtoAsync(ProductionLinePlan entity)
        {
            var dto = ObjectMapper.Map<ProductionLinePlan, ProductionLinePlanDto>(entity);

            // Unlike the list path, this looks the pedestal up by id with no type filter, so the
            // name of any pedestal type is shown. GetAsync throws if the id no longer exists.
            if (dto.PedestalId.HasValue)
            {
                var pedestal=await _pedestalRepository.GetAsync(dto.PedestalId.Value);
                if (pedestal != null)
                {
                    dto.PedestalName = pedestal.Name;
                }
            }
                

            return dto;
        }

        public virtual async Task<List<ProductionComponentDto>> GetComponentListAsync(Guid id)
        {
            // GetAsync throws when the plan id is unknown, and a plan with no component ids yields
            // an empty list.
            var linePlan = await _repository.GetAsync(id);

            if (linePlan.ComponentIdArr == null || linePlan.ComponentIdArr.Length == 0)
                return new List<ProductionComponentDto>();

            var componentList = new List<ProductionComponentDto>();

            // Empty entries are skipped, and each id is fetched through the component application
            // service, one call per id, so the result keeps the stored order.
            foreach (var compId in linePlan.ComponentIdArr.Split(',', StringSplitOptions.RemoveEmptyEntries)) 
            {
                var componentId = Guid.Parse(compId);

                var productionComponent = await _componentService.GetAsync(componentId);

                componentList.Add(productionComponent);
            }

            return componentList;
        }
    }
}
