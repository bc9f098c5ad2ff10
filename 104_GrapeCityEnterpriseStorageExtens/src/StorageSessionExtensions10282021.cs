using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionExtensions10282021;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Async counterparts of StorageSessionExtensions; they need IExtendedStorageSession10282021, a
    /// separate interface, so a session may support the sync helpers and still throw here.
    /// </summary>
    public static class StorageSessionExtensions10282021
    {
        /// <summary>
        /// Async fetch a single envelope based on Id.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Task<Envelope<TEntity>> FetchAsync<TEntity>(this IStorageSession session, string id) =>
            session.Extend10282021().FetchAsync<TEntity>(id);

        /// <summary>
        /// Async fetch envelopes based on Id list.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public static Task<IReadOnlyList<Envelope<TEntity>>> FetchAsync<TEntity>(this IStorageSession session, IEnumerable<string> idList) =>
            session.Extend10282021().FetchAsync<TEntity>(idList);

        /// <summary>
        /// Fetch or get LKV Thread from cache base on single LKV candidate's KeyValue.
        /// An LKV Candidate can configured by calling <see cref="StorageSessionFactoryExtensions.EnvelopeCacheConfig(IStorageSessionFactory)"/> method.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public static Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(this IStorageSession session, string cacheKeyName, string keyValue) =>
            session.Extend10282021().ReadCacheOrFetchAsync<TEntity>(cacheKeyName, keyValue);

        /// <summary>
        /// Fetch or get LKV Thread from cache base on multiple LKV candidate's KeyValues.
        /// An LKV Candidate can configured by calling <see cref="StorageSessionFactoryExtensions.EnvelopeCacheConfig(IStorageSessionFactory)"/> method.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public static Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(this IStorageSession session, string cacheKeyName, params string[] keyValues) =>
            session.Extend10282021().ReadCacheOrFetchAsync<TEntity>(cacheKeyName, keyValues);

    }
}
