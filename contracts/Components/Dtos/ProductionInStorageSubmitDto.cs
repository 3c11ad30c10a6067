/*
 * Stores one component: its id, time and remark, nullable pedestal and storage ids, and a
 * position.
 */
namespace Zalvotia.Ics.Production.Components.Dtos;

public class ProductionInStorageSubmitDto
{
    public Guid Id { get; set; }

    public DateTime Time { get; set; }

    public string Remark { get; set; }

    public Guid? PedestalId { get; set; }

    public Guid? StorageId { get; set; }

    public string Position { get; set; }
}
