/*
 * Repository contract for steam curing clients; it adds nothing to the generic repository.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.SteamCuring.Clients;

public interface ISteamCuringClientRepository : IRepository<SteamCuringClient, Guid>
{
}
