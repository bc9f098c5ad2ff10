/*
 * Describes the store behind analysis result caching. CacheType chooses between an in-memory
 * IMemoryCache and a NewLife Redis client, with an Enabled flag and a configured expiration.
 */
using Microsoft.Extensions.Caching.Memory;
using NewLife.Caching;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared
{
    enum AnalysisResultCacheType
    {
        InMemory,
        Redis
    }

    interface IAnalysisResultCacheProvider
    {
        /// <summary>
        /// redis是否启用
        /// </summary>
        bool Enabled { get; }

        IMemoryCache MemCache { get; }

        Redis RedisCache { get; }
        AnalysisResultCacheType CacheType { get; }
        TimeSpan ConfiguratedExpiration { get; }
    }
}
