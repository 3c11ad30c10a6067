using Volo.Abp.Domain.Entities.Auditing;

namespace Zalvotia.Ics.MessageCenter.Users;

/// <summary>
/// A group of users that receives messages.
/// </summary>
public class MessageCenterGroup : FullAuditedAggregateRoot<Guid>
{
    public string Name { get; set; }

    public MessageCenterGroup()
    {
    }
}
