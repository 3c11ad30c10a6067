/*
 * The id and name of a message center group, as returned to callers.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.MessageCenter.Users;

public class MessageCenterGroupDto : EntityDto<Guid>
{
    public string Name { get; set; }
}
