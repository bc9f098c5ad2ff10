using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public static class StorageSessionExtensions02092023
    {
        /// <summary>
        /// Fetch entity by <paramref name="id"/>.
        /// </summary>
        /// <returns>NotExisted if entity separated as parent only.</returns>
        public static Revision<TEntity> Fetch<TEntity>(this IStorageSession session, string id, int revision)
        {
            // No check on id or revision happens here. Any validation is left to the session
            // implementation.
            return session.Extend02092023().Fetch<TEntity>(id, revision);
        }

        /// <summary>
        /// Fetch entity by <paramref name="id"/>.
        /// </summary>
        /// <returns>NotExisted if entity separated as parent only.</returns>
        public static Task<Revision<TEntity>> FetchAsync<TEntity>(this IStorageSession session, string id, int revision)
        {
            // The returned task is passed through unchanged. An unsupported session throws
            // synchronously, before any task exists.
            return session.Extend02092023().FetchAsync<TEntity>(id, revision);
        }
    }
}
