/*
 * Keeps dataset-derived assets in an in-memory cache and evicts all of one dataset's entries for a
 * tenant at once. Every entry stored through SetAsset gets a 25-hour sliding expiration plus a
 * change token built from one CancellationTokenSource per dataset/tenant pair, held in a static
 * dictionary. A "CotInvalidated" notification, subscribed in the constructor, cancels that source
 * and drops it from the dictionary. Every entry tied to the cancelled token then expires, and the
 * next SetAsset for the pair creates a fresh source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Core.Caching
{
    public class DatasetCache : IDatasetCache
    {
        /// <summary>
        /// Separates the dataset id from the tenant id in the identifier string, so "ds1" with
        /// tenant "t" becomes "ds1", the separator, then "t".
        /// </summary>
        private const char SPLITTER = '\u001D';
        /// <summary>
        /// An entry that is not read for this long is dropped even if its dataset is never
        /// invalidated.
        /// </summary>
        private static TimeSpan DEFAULT_SLIDING_EXPIRATION = TimeSpan.FromHours(25);
        /// <summary>
        /// Static, so it is shared across instances; the subscription handler and SetAsset both
        /// change it, each under a lock on it.
        /// </summary>
        static Dictionary<string, CancellationTokenSource> DatasetExpirationTokens = new Dictionary<string, CancellationTokenSource>();

        private IMemoryCache _cache;
        private INotifyCenter _notifyCenter;

        public DatasetCache(IMemoryCache cache, INotifyCenter notifyCenter)
        {
            _cache = cache;
            _notifyCenter = notifyCenter;


            //订阅 Cot 无效 通知，根据业务信息，删除相关的缓存
            _notifyCenter.Subscribe("CotInvalidated", (e) =>
            {
                // The notification payload is read as JSON, and a missing property yields null
                // instead of throwing, because of the ?. operator.
                var message = JObject.FromObject(e);
                removeExpired(message.GetValue("DatasetDocumentId")?.ToString(), message.GetValue("TenantId")?.ToString());
            });
        }

        public T GetAsset<T>(dynamic key) {
            // The dynamic key is cast to object so that the Get extension method binds at compile
            // time, since extension methods cannot be called on dynamic arguments.
            return this._cache.Get<T>((object)key);
        }

        public void SetAsset<T>(T asset, dynamic key, string datasetId, string tenantId) {
            // The options must be built before Set, because they tie this entry to the
            // dataset/tenant token that removeExpired cancels.
            var cacheEntryOptions = createMemoryCacheEntryOptions(datasetId, tenantId);
            this._cache.Set<T>((object)key, asset, cacheEntryOptions);
        }

        private void removeExpired(string datasetId, string tenantId)
        {
            // Builds the same identifier as createMemoryCacheEntryOptions, so a null or empty
            // tenant id here matches entries stored with either value.
            string datasetIdentifier = BuildDatasetIdentifier(datasetId, tenantId);
            CancellationTokenSource tokenSource;
            lock (DatasetExpirationTokens)
            if(DatasetExpirationTokens.TryGetValue(datasetIdentifier, out tokenSource))
            {
                //执行失效，cansel后的各个相关缓存的“绝对过期时间”只在访问时检查，
                tokenSource.Cancel();
                //每次next都得new一个新的Tokensource
                DatasetExpirationTokens.Remove(datasetIdentifier);
            }
        }

        /// <summary>
        /// 为每个数据集创建一个 cancellation token 用于同步缓存的失效。
        /// </summary>
        /// <returns></returns>
        private static MemoryCacheEntryOptions createMemoryCacheEntryOptions(string datasetId, string tenantId)
        {
            MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetSlidingExpiration(DEFAULT_SLIDING_EXPIRATION);

            CancellationTokenSource tokenSource;
            string datasetIdentifier = BuildDatasetIdentifier(datasetId, tenantId);

            lock (DatasetExpirationTokens)
            if (!DatasetExpirationTokens.TryGetValue(datasetIdentifier, out tokenSource))
            {
                tokenSource = new CancellationTokenSource();
                DatasetExpirationTokens[datasetIdentifier] = tokenSource;
            }
            // Every entry for the same dataset/tenant shares one token, so a single Cancel expires
            // them together.
            cacheEntryOptions.AddExpirationToken(new CancellationChangeToken(tokenSource.Token));

            return cacheEntryOptions;
        }

        private static string BuildDatasetIdentifier(string datasetId, string tenantId)
        {
            // Null becomes empty, so ("ds1", null) and ("ds1", "") produce the same identifier.
            tenantId = string.IsNullOrEmpty(tenantId) ? string.Empty : tenantId;
            return $"{datasetId}{SPLITTER}{tenantId}";
        }
    }
}
