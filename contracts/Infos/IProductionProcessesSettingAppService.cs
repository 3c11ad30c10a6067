/*
 * Process setting service with plain CRUD: create sets the step and the group, and update changes
 * only the message group.
 */
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Infos.Dtos;

namespace Zalvotia.Ics.Production.Infos;

public interface IProductionProcessesSettingAppService :
    ICrudAppService<ProductionProcessesSettingDto, Guid, ProductionProcessesSettingGetListInput, CreateProductionProcessesSettingDto, UpdateProductionProcessesSettingDto>
{
}
