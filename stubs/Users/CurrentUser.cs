// Stands in for the ABP packages Volo.Abp.Security and Volo.Abp.Users: the current user is read
// from the current ClaimsPrincipal, which ICurrentPrincipalAccessor.Change sets for a flow.
using System.Security.Claims;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Security.Claims;

namespace Volo.Abp.Security.Claims
{
    public static class AbpClaimTypes
    {
        public const string UserId = ClaimTypes.NameIdentifier;
        public const string UserName = ClaimTypes.Name;
        public const string Name = ClaimTypes.GivenName;
    }

    public interface ICurrentPrincipalAccessor
    {
        ClaimsPrincipal? Principal { get; }
        IDisposable Change(ClaimsPrincipal principal);
    }

    public class CurrentPrincipalAccessor : ICurrentPrincipalAccessor, ISingletonDependency
    {
        private static readonly AsyncLocal<ClaimsPrincipal?> Current = new();

        /// <summary>
        /// Outside any Change this stub gives null. ABP's accessors fall back to another source,
        /// such as the thread's principal or the HTTP context's user.
        /// </summary>
        public ClaimsPrincipal? Principal => Current.Value;

        public IDisposable Change(ClaimsPrincipal principal)
        {
            var previous = Current.Value;
            Current.Value = principal;
            return new DisposeAction(() => Current.Value = previous);
        }
    }
}

namespace Volo.Abp.Users
{
    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }
        Guid? Id { get; }
        string? Name { get; }
    }

    public class CurrentUser(ICurrentPrincipalAccessor principalAccessor) : ICurrentUser, ITransientDependency
    {
        public bool IsAuthenticated => Id.HasValue;

        public Guid? Id => Guid.TryParse(Find(AbpClaimTypes.UserId), out var id) ? id : null;

        public string? Name => Find(AbpClaimTypes.Name);

        private string? Find(string type) => principalAccessor.Principal?.FindFirst(type)?.Value;
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException(string? message = null) : AbpException(message)
    {
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.NewGuid();
    }
}
