/*
 * Declares create, read, update and delete for pouring orders plus the check workflow. It covers
 * quality and security updates, two CheckAsync overloads chosen by input type, lookups by
 * component, a component-joined paged list and an order's check history.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Production.Enums;
using Zalvotia.Ics.Production.PouringOrders.Dtos;

namespace Zalvotia.Ics.Production.PouringOrders;

public interface IProductionPouringOrderRecordAppService :
    ICrudAppService<ProductionPouringOrderRecordDto, Guid, ProductionPouringOrderRecordGetListInput, CreateProductionPouringOrderRecordDto, UpdateProductionPouringOrderRecordDto>
{
    Task<ProductionPouringOrderRecordDto> UpdateQualityAsync(Guid id, ProductionPouringOrderCheckState state, DateTime time, string remark);

    /// <summary>
    /// Takes a slump but no on-site reading; the security CheckAsync overload carries both.
    /// </summary>
    Task<ProductionPouringOrderRecordDto> UpdateSecurityAsync(Guid id, ProductionPouringOrderCheckState state, DateTime time, string slump, string remark);

    /// <summary>
    /// Takes the same filter input as the plain list but returns rows joined with component fields,
    /// with a total count.
    /// </summary>
    Task<PagedResultDto<ProductionComponentPouringOrderRecordDto>> GetComponentListAsync(ProductionPouringOrderRecordGetListInput input);

    Task<ProductionPouringOrderRecordDto> GetByComponentIdAsync(Guid componentId);

    /// <summary>
    /// Chosen when the security input type is passed; the overload below takes the quality input.
    /// </summary>
    Task<ProductionPouringOrderRecordDto> CheckAsync(Guid id, ProductionPouringOrderRecordSecurityCheckInputDto input);

    Task<ProductionPouringOrderRecordDto> GetDefaultAsync(Guid componentId);

    Task<ProductionPouringOrderRecordDto> CheckAsync(Guid id, ProductionPouringOrderRecordQualityCheckInputDto input);

    Task<ListResultDto<ProductionPouringOrderCheckRecordDto>> GetCheckRecordListAsync(Guid id);
}
