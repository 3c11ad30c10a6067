/*
 * Declares create, read, update, delete and paged listing for line plans, plus a lookup of the
 * components that one plan lists.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Components.Dtos;
using Zalvotia.Ics.Production.Plans.Dtos;

namespace Zalvotia.Ics.Production.Plans;

public interface IProductionLinePlanAppService :
    ICrudAppService<ProductionLinePlanDto, Guid, ProductionLinePlanGetListInput, CreateProductionLinePlanDto, UpdateProductionLinePlanDto>
{
    Task<List<ProductionComponentDto>> GetComponentListAsync(Guid id);
}
