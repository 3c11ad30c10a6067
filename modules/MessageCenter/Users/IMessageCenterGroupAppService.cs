/*
 * Contract for reading message center groups: one by id, or a paged and sorted list.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.MessageCenter.Users;

public interface IMessageCenterGroupAppService
    : IReadOnlyAppService<MessageCenterGroupDto, Guid, PagedAndSortedResultRequestDto>
{
}
