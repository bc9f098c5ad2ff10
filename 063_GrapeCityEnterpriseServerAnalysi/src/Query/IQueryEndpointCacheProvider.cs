/*
 * Describes the store behind query endpoint caching. CacheType selects the in-memory IMemoryCache
 * or the NewLife Redis client, with an Enabled flag and a configured expiration.
 */
using Microsoft.Extensions.Caching.Memory;
using NewLife.Caching;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    enum QueryEndpointCacheType
    {
        InMemory,
        Redis
    }

    /// <summary>
    /// 数据查询的Cache
    /// </summary>
    interface IQueryEndpointCacheProvider
    {
        /// <summary>
        /// redis是否启用
        /// </summary>
        bool Enabled { get; }

        IMemoryCache MemCache { get; }

        Redis RedisCache { get; }
        QueryEndpointCacheType CacheType { get; }
        TimeSpan ConfiguratedExpiration { get; }
    }
}
