using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Async mirror of IExtendedStorageSession; its signatures must match the forwarding helpers in
    /// StorageSessionExtensions10282021.
    /// </summary>
    public interface IExtendedStorageSession10282021
    {
        /// <summary>
        /// 异步获取存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> FetchAsync<TEntity>(string id);
        /// <summary>
        /// 异步获取存储信封
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="idList"></param>
        /// <returns></returns>
        public Task<IReadOnlyList<Envelope<TEntity>>> FetchAsync<TEntity>(IEnumerable<string> idList);

        /// <summary>
        /// 异步获取LKV
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(string cacheKeyName, string keyValue);
        /// <summary>
        /// 异步获取LKV
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="cacheKeyName"></param>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(string cacheKeyName, params string[] keyValues);
    }
}
