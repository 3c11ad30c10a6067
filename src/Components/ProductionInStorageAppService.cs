/*
 * Records a prefabricated component's move into storage and keeps, per gantry, a short-lived list
 * of components waiting to go in. SubmitAsync loads the component and rejects it if it is already
 * stored. It then copies the input's time, remark, pedestal, storage and position onto the
 * component and seats it in the first free of the pedestal's two slots. It saves the pedestal,
 * then the component, and publishes a local event carrying the mapped component.
 * AddCurrentComponentAsync and GetCurrentComponentAsync share a distributed cache keyed by gantry
 * id: the add method appends checked components and rewrites the entry, while the get method only
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Components.Etos;
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.Plans;
using Zalvotia.Ics.PrefabricationYard.Pedestals;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace Zalvotia.Ics.Production.Components
{
    /// <summary>
    /// 入池管理应用服务
    /// </summary>
    public class ProductionInStorageAppService : ProductionAppService, IProductionInStorageAppService
    {
        private readonly IProductionComponentRepository _repository;
        private readonly IPrefabricationYardPedestalRepository _pedestalRepository;
        private readonly ILocalEventBus _localEventBus;
        /// <summary>
        /// Keyed by gantry id; each entry holds the list of components staged at that gantry,
        /// written with a one-hour expiry by AddCurrentComponentAsync.
        /// </summary>
        private readonly IDistributedCache<ProductionInStorageCurrentComponentDto, Guid> _currentComponentCache;
        private readonly IProductionComponentAppService _service;
        private readonly IProductionLinePlanRepository _linePlanRepository;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="repository">预制构件仓储</param>
        /// <param name="pedestalRepository">台座仓储</param>
        /// <param name="localEventBus">本地事件总线</param>
        /// <param name="currentComponentCache">当前构件缓存</param>
        /// <param name="service">预制构件服务</param>
        /// <param name="linePlanRepository">生产线计划仓储</param>
        public ProductionInStorageAppService(
            IProductionComponentRepository repository,
            IPrefabricationYardPedestalRepository pedestalRepository,
            ILocalEventBus localEventBus,
            IDistributedCache<ProductionInStorageCurrentComponentDto, Guid> currentComponentCache,
            IProductionComponentAppService service,
            IProductionLinePlanRepository linePlanRepository)
        {
            // Makes the L[...] lookups used in the exception messages below resolve against the
            // production localization resource.
            LocalizationResource = typeof(ProductionResource);

            _repository = repository;
            _pedestalRepository = pedestalRepository;
            _localEventBus = localEventBus;
            _currentComponentCache = currentComponentCache;
            _service = service;
            _linePlanRepository = linePlanRepository;
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task SubmitAsync(ProductionInStorageSubmitDto input)
        {
            // The ABP repository's GetAsync throws when no component has this id, so the code
            // below always works on a loaded entity.
            var component = await this._repository.GetAsync(input.Id);

            // A second submit is rejected before any field is changed, so a stored component keeps
            // its first in-storage data.
            if (component.IsInStorage)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", component.No]);
            }

            component.IsInStorage = true;
            component.InStorageTime = input.Time;
            component.InStorageRemark = input.Remark;
            component.InStoragePedestalId = input.PedestalId;
            // The storage pedestal also becomes the component's current pedestal; a null input
            // PedestalId clears PedestalId as well.
            component.PedestalId = input.PedestalId;
            component.InStorageStorageId = input.StorageId;
            component.InStoragePosition = input.Position;

            // Without a pedestal id the component is stored without occupying any pedestal slot.
            if (component.InStoragePedestalId.HasValue)
            {
                var pedestal = await this._pedestalRepository.GetAsync(component.InStoragePedestalId.Value);

                // A pedestal holds at most two components: an empty pedestal takes the component
                // in slot 1 as the bottom (Top false), the next one goes to slot 2 as the top (Top
                // true), and a third throws before either UpdateAsync call below runs.
                if (!pedestal.ComponentId.HasValue)
                {
                    pedestal.ComponentId = component.Id;
                    pedestal.ComponentCode = component.No;
                    component.InStoragePedestalTop = false;
                }
                else if (!pedestal.ComponentId2.HasValue)
                {
                    pedestal.ComponentId2 = component.Id;
                    pedestal.ComponentCode2 = component.No;
                    component.InStoragePedestalTop = true;
                }
                else
                {
                    throw new UserFriendlyException(L["PedestalIsOccupied"]);
                }

                // The pedestal is saved before the component.
                await this._pedestalRepository.UpdateAsync(pedestal);
            }

            // The returned entity replaces the local one, so the event below is mapped from what
            // UpdateAsync returned.
            component = await this._repository.UpdateAsync(component);

            // Published only after both updates, carrying the component's tenant id and its DTO
            // form.
            await this._localEventBus.PublishAsync(new ProductionComponentInStorageEto()
            {
                TenantId = component.TenantId,
                Component = this.ObjectMapper.Map<ProductionComponent, ProductionComponentDto>(component)
            });
        }

        /// <summary>
        /// 添加当前构件
        /// </summary>
        /// <param name="input">输入参数</param>
        public virtual async Task<ProductionInStorageCurrentComponentDto> AddCurrentComponentAsync(
            ProductionOutStorageCurrentComponentInputDto input)
        {
            // Goes through the component application service, so the DTO it returns is what gets
            // stored in the cache list.
            var componentDto = await this._service.GetAsync(input.ComponentId);

            if (componentDto.IsInStorage)
            {
                throw new UserFriendlyException(L["ProductionComponentPlanCheckIsInStorage", componentDto.No]);
            }

            // Only components whose spray curing has ended may be staged; already stored ones were
            // rejected just above.
            if (!componentDto.IsSprayCuringEnd)
            {
                throw new UserFriendlyException(L["ProductionComponentNotSprayCuringEnd", componentDto.No]);
            }

            // 获取缓存数据
            var dto = await this._currentComponentCache.GetAsync(input.GantryId);

            // Covers a gantry with no cache entry yet, including one whose entry has expired.
            if (dto == null)
            {
                dto = new ProductionInStorageCurrentComponentDto
                {
                    List = new List<ProductionComponentDto>()
                };
            }

            // Covers a cached entry whose List is null.
            if (dto.List == null)
            {
                dto.List = new List<ProductionComponentDto>();
            }

            // Duplicates are checked by Id only within this gantry's entry; the check does not
            // look at other gantries' lists.
            if (dto.List.Any(c => c.Id == componentDto.Id))
            {
                throw new UserFriendlyException($"构件[{componentDto.No}]已存在，不能重复添加");
            }

            dto.List.Add(componentDto);
            // The whole list is written back, and each write resets the expiry to one hour from
            // now, so an entry lives for an hour after its last addition.
            await this._currentComponentCache.SetAsync(input.GantryId, dto,
                new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(1) });

            return dto;
        }

        /// <summary>
        /// 获取当前构件
        /// </summary>
        /// <returns>返回值</returns>
        public virtual async Task<ProductionInStorageCurrentComponentDto> GetCurrentComponentAsync(Guid gantryId)
        {
            // Nothing is written back on a miss; callers get an empty list instead of null.
            var dto = await this._currentComponentCache.GetAsync(gantryId);

            if (dto == null)
            {
                dto = new ProductionInStorageCurrentComponentDto();
                dto.List = new List<ProductionComponentDto>();
            }

            return dto;
        }
    }
}
