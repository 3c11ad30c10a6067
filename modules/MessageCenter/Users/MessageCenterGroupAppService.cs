/*
 * Serves groups read-only through ABP's base service, which loads entities from the generic
 * repository and maps each one to MessageCenterGroupDto.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.MessageCenter.Users;

public class MessageCenterGroupAppService(IRepository<MessageCenterGroup, Guid> repository)
    : ReadOnlyAppService<MessageCenterGroup, MessageCenterGroupDto, Guid, PagedAndSortedResultRequestDto>(repository),
        IMessageCenterGroupAppService
{
}
