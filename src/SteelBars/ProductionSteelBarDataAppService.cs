/*
 * Application service that creates steel bar records. It maps the incoming create DTO to an
 * entity, inserts it through the record repository and maps the stored entity back to an output
 * DTO. It derives from ApplicationService directly, so its constructor sets the same localization
 * and mapper context as the shared production base service.
 */
using Zalvotia.Ics.Production.Localization;
using Zalvotia.Ics.Production.SteelBars.Dtos;
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Production.SteelBars;

public class ProductionSteelBarDataAppService
    : ApplicationService, IProductionSteelBarDataAppService
{
    private readonly IProductionSteelBarRecordRepository RecordRepository;

    public ProductionSteelBarDataAppService(IProductionSteelBarRecordRepository repository)
    {
        LocalizationResource = typeof(ProductionResource);
        ObjectMapperContext = typeof(ProductionApplicationModule);
        RecordRepository = repository;
    }

    /// <summary>
    /// The result is mapped from the entity returned by InsertAsync, so values set during insertion
    /// appear in the returned DTO.
    /// </summary>
    public virtual async Task<ProductionSteelBarRecordDto> CreateAsync(CreateUpdateProductionSteelBarRecordDto input)
    {
        var record = ObjectMapper.Map<CreateUpdateProductionSteelBarRecordDto, ProductionSteelBarRecord>(input);
        record = await RecordRepository.InsertAsync(record);
        return ObjectMapper.Map<ProductionSteelBarRecord, ProductionSteelBarRecordDto>(record);
    }
}
