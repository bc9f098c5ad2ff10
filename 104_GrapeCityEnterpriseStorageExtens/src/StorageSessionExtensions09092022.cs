using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public static class StorageSessionExtensions09092022
    {
        /// <summary>
        /// Check whether specify entity exists.
        /// </summary>
        public static bool Exists<TEntity>(this IStorageSession session, string id)
        {
            // The id is forwarded without validation.
            return session.Extend09092022().Exists<TEntity>(id);
        }

        /// <summary>
        /// Check whether specify entity exists.
        /// </summary>
        public static Task<bool> ExistsAsync<TEntity>(this IStorageSession session, string id)
        {
            // An unsupported session throws here synchronously, not through the returned task.
            return session.Extend09092022().ExistsAsync<TEntity>(id);
        }
    }
}
