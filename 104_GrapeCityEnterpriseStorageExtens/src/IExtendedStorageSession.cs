using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Synchronous fetch contract; the async form lives in a separate dated interface, so
    /// implementers must implement both to serve both sets of helpers.
    /// </summary>
    public interface IExtendedStorageSession
    {
        /// <summary>
        /// 获取存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public Envelope<TEntity> Fetch<TEntity>(string id);
        /// <summary>
        /// 获取存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="idList"></param>
        /// <returns></returns>
        public IReadOnlyList<Envelope<TEntity>> Fetch<TEntity>(IEnumerable<string> idList);

        /// <summary>
        /// 获取LKV存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public Envelope<TEntity> ReadCacheOrFetch<TEntity>(string cacheKeyName, string keyValue);
        /// <summary>
        /// 获取LKV存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public Envelope<TEntity> ReadCacheOrFetch<TEntity>(string cacheKeyName, params string[] keyValues);
    }
}
