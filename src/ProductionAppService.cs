/*
 * Base class for the production application services that sets localization to ProductionResource
 * and object mapping to the mappings registered by ProductionApplicationModule.
 */
using Zalvotia.Ics.Production.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Production;

/* Inherit your application services from this class.
 */
public abstract class ProductionAppService : ApplicationService
{
    protected ProductionAppService()
    {
        LocalizationResource = typeof(ProductionResource);
        ObjectMapperContext = typeof(ProductionApplicationModule);
    }
}
