/*
 * Reaches revision-based fetches on a storage session by casting it to an extra interface the
 * session may implement; the public Fetch and FetchAsync wrappers call through this cast.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    // The following interfaces and methods are internal purpose and MUST NOT be used by any clients.
    internal static class InternalStorageSessionExtensions02092023
    {
        public static IExtendedStorageSession02092023 Extend02092023(this IStorageSession session)
        {
            if (session is IExtendedStorageSession02092023 extendedSession)
            {
                return extendedSession;
            }

            // A session without the interface fails here with an exception instead of yielding
            // null, so callers need no null check.
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interface ver-02092023");
        }
    }

    public interface IExtendedStorageSession02092023
    {
        Revision<TEntity> Fetch<TEntity>(string id, int revision);
        Task<Revision<TEntity>> FetchAsync<TEntity>(string id, int revision);
    }
}
