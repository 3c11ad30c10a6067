/*
 * Builds the out-of-storage application service with localization and two injected dependencies:
 * the component application service and a distributed cache of staged component lists keyed by
 * gantry id, with the same item type as the cache the in-storage service writes.
 */
using System;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Localization;
using Volo.Abp.Caching;

namespace Zalvotia.Ics.Production.Components
{
    /// <summary>
    /// 出池管理应用服务
    /// </summary>
    public class ProductionOutStorageAppService : ProductionAppService, IProductionOutStorageAppService
    {
        private readonly IProductionComponentAppService _service;

        /// <summary>
        /// Has the same item type and Guid gantry key as the in-storage service's cache, so an
        /// entry written there is addressed here by the same gantry id.
        /// </summary>
        private readonly IDistributedCache<ProductionInStorageCurrentComponentDto, Guid> _currentComponentCache;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="service">预制构件服务</param>
        /// <param name="currentComponentCache">当前构件缓存</param>
        public ProductionOutStorageAppService(
            IProductionComponentAppService service,
            IDistributedCache<ProductionInStorageCurrentComponentDto, Guid> currentComponentCache)
        {
            LocalizationResource = typeof(ProductionResource);

            this._service = service;
            this._currentComponentCache = currentComponentCache;
        }
    }
}
