/*
 * A stored image of a rebound record, with its index and address.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Production.Rebounds.Dtos;

public class ProductionReboundRecordImageDto : EntityDto<Guid>
{
    public Guid RecordId { get; set; }

    public int Index { get; set; }

    public string Url { get; set; }
}
