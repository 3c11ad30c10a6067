/*
 * Read-only get and paged list of rebound record images; this interface has no write operation.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Rebounds.Dtos;

namespace Zalvotia.Ics.Production.Rebounds;

public interface IProductionReboundRecordImageAppService :
    IReadOnlyAppService<ProductionReboundRecordImageDto, Guid, ProductionReboundRecordImageGetListInput>
{
}
