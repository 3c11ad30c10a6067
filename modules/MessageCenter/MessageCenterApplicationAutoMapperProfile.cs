/*
 * AutoMapper profile that maps MessageCenterGroup entities to MessageCenterGroupDto by matching
 * member names.
 */
using AutoMapper;
using Zalvotia.Ics.MessageCenter.Users;

namespace Zalvotia.Ics.MessageCenter;

public class MessageCenterApplicationAutoMapperProfile : Profile
{
    public MessageCenterApplicationAutoMapperProfile()
    {
        CreateMap<MessageCenterGroup, MessageCenterGroupDto>();
    }
}
