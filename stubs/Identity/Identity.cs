// Stands in for the ABP package Volo.Abp.Identity.Domain (plain stand-in of the sign-in module):
// a user with an id, a user name and a name, and its repository.
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;

namespace Volo.Abp.Identity
{
    public class IdentityUser : AggregateRoot<Guid>
    {
        public string UserName { get; set; } = "";
        public string? Name { get; set; }

        protected IdentityUser()
        {
        }

        public IdentityUser(Guid id, string userName, string? name = null) : base(id)
        {
            UserName = userName;
            Name = name;
        }
    }

    public interface IIdentityUserRepository : IRepository<IdentityUser, Guid>
    {
    }

    [DependsOn(typeof(AbpDddDomainModule))]
    public class AbpIdentityDomainModule : AbpModule
    {
    }
}
