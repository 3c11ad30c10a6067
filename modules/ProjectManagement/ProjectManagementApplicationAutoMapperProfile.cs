using AutoMapper;
using Zalvotia.Ics.ProjectManagement.Projects;
using Zalvotia.Ics.ProjectManagement.Projects.Dtos;

namespace Zalvotia.Ics.ProjectManagement;

public class ProjectManagementApplicationAutoMapperProfile : Profile
{
    public ProjectManagementApplicationAutoMapperProfile()
    {
        // Only the DTO's members are checked: id, audit and extra properties stay with the entity.
        CreateMap<CreateUpdateProjectInfoDto, ProjectInfo>(MemberList.Source);
    }
}
