/*
 * Standard repository for steam curing records keyed by Guid, adding no members.
 */
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.SteamCuring.Records;

public interface ISteamCuringRecordRepository : IRepository<SteamCuringRecord, Guid>
{
}
