/*
 * Describes where analysis results are cached. A provider exposes an on/off flag, an in-process
 * IMemoryCache, a NewLife Redis client, the selected backend type and a configured expiration.
 */
using System;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Microsoft.Extensions.Caching.Memory;
using NewLife.Caching;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.Shared
{
    internal interface IAnalysisResultCacheProvider
    {
        bool Enabled { get; }

        IMemoryCache MemCache { get; }

        Redis RedisCache { get; }

        /// <summary>
        /// Tells which of MemCache or RedisCache is meant to be used. The enum has two members.
        /// </summary>
        AnalysisResultCacheType CacheType { get; }

        TimeSpan ConfiguratedExpiration { get; }
    }

    internal enum AnalysisResultCacheType
    {
        InMemory,

        Redis,
    }
}
