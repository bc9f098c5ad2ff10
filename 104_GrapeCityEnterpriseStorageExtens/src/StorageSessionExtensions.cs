using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionExtensions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSession extensions.
    /// </summary>
    public static class StorageSessionExtensions
    {
        /// <summary>
        /// Fetch a single envelope based on Id.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Envelope<TEntity> Fetch<TEntity>(this IStorageSession session, string id) =>
            session.Extend().Fetch<TEntity>(id);

        /// <summary>
        /// Fetch envelopes based on Id list.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        public static IReadOnlyList<Envelope<TEntity>> Fetch<TEntity>(this IStorageSession session, IEnumerable<string> idList) =>
            session.Extend().Fetch<TEntity>(idList);

        /// <summary>
        /// Fetch or get LKV from cache base on single LKV candidate's KeyValue.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public static Envelope<TEntity> ReadCacheOrFetch<TEntity>(this IStorageSession session, string cacheKeyName, string keyValue) =>
            session.Extend().ReadCacheOrFetch<TEntity>(cacheKeyName, keyValue);

        /// <summary>
        /// Fetch or get LKV from cache base on multiple LKV candidate's KeyValues.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="session"></param>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public static Envelope<TEntity> ReadCacheOrFetch<TEntity>(this IStorageSession session, string cacheKeyName, params string[] keyValues) =>
            session.Extend().ReadCacheOrFetch<TEntity>(cacheKeyName, keyValues);
    }
}
