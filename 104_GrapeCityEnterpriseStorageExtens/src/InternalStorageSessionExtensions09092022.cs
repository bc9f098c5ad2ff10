/*
 * Gives existence checks on a storage session by casting it to an extra interface; the public
 * Exists and ExistsAsync wrappers forward the entity type and id through this cast.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    // The following interfaces and methods are internal purpose and MUST NOT be used by any clients.
    internal static class InternalStorageSessionExtensions09092022
    {
        public static IExtendedStorageSession09092022 Extend09092022(this IStorageSession session)
        {
            if (session is IExtendedStorageSession09092022 extendedSession)
            {
                return extendedSession;
            }

            // Thrown when the concrete session does not implement the interface, so the cast path
            // never returns null.
            throw new StorageInternalException("StorageSession didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }

    public interface IExtendedStorageSession09092022
    {
        bool Exists<TEntity>(string id);
        Task<bool> ExistsAsync<TEntity>(string id);
    }
}
