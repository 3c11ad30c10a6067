/*
 * Builds the list of production component fields from one setting string,
 * "Production.ComponentFields", with no other storage. Entries are separated by '|', and each
 * entry's comma-separated parts give the name, the field and an optional render field.
 */
using Zalvotia.Ics.Production.Components.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Settings;

namespace Zalvotia.Ics.Production.Components;

public class ProductionComponentFieldAppService : ApplicationService, IProductionComponentFieldAppService
{
    private readonly ISettingProvider _settingProvider;

    public ProductionComponentFieldAppService(ISettingProvider settingProvider)
    {
        _settingProvider = settingProvider;
    }

    public virtual async Task<ListResultDto<ProductionComponentFieldDto>> GetListAsync()
    {
        var componentFieldsString = await _settingProvider.GetOrNullAsync("Production.ComponentFields");
        var componentFields = componentFieldsString.Split('|').Select(item =>
        {
            var pieces = item.Split(',');
            // For example, "Qty,Quantity" yields RenderField null, while "Qty,Quantity,QtyView"
            // sets RenderField to "QtyView"; parts after the third are ignored.
            return new ProductionComponentFieldDto { Name = pieces[0], Field = pieces[1], RenderField = pieces.Length > 2 ? pieces[2] : null };
        }).ToList();

        return new ListResultDto<ProductionComponentFieldDto>(
            componentFields
            );
    }
}
