/*
 * Creates rebound records. The constructor wires in the repository and points localization and
 * object mapping at the production module. CreateAsync maps the incoming DTO to an entity, inserts
 * it, and maps the entity the repository returns back to an output DTO.
 */
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Production.Rebounds.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using System.ComponentModel.DataAnnotations;
using Zalvotia.Ics.Production.Localization;

namespace Zalvotia.Ics.Production.Rebounds
{
    public class ProductionReboundDataAppService : ApplicationService, IProductionReboundDataAppService
    {
        private readonly IProductionReboundRecordRepository RecordRepository;
        public ProductionReboundDataAppService(IProductionReboundRecordRepository repository)
        {
            LocalizationResource = typeof(ProductionResource);
            // Selects which module's mapping configuration ObjectMapper uses for both Map calls in
            // CreateAsync.
            ObjectMapperContext = typeof(ProductionApplicationModule);
            RecordRepository = repository;
        }
        public virtual async Task<ProductionReboundRecordDto> CreateAsync(CreateUpdateProductionReboundRecordDto input)
        {
            var record = ObjectMapper.Map<CreateUpdateProductionReboundRecordDto, ProductionReboundRecord>(input);
            record = await RecordRepository.InsertAsync(record);
            return ObjectMapper.Map<ProductionReboundRecord, ProductionReboundRecordDto>(record);
        }
    }
}
