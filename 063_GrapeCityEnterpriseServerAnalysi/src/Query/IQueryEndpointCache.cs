/*
 * Cache for query endpoint results. ComputeCacheKey folds document id, query text, last-modified
 * value, runtime parameters, user and organization context values and options into one string key.
 * TryGet and Set use that key, and Enabled reports whether caching is on.
 */
using GrapeCity.Enterprise.Query.Interface;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal interface IQueryEndpointCache
    {
        /// <summary>
        /// 自动计算cache key
        /// </summary>
        string ComputeCacheKey(
          string documentId, string query, long lastModified,
          Dictionary<string, string[]> runtimeParameters,
          string[] userContextValues, string[] organizationContextValues, object options);

        bool TryGet(string cacheKey, out IQueryResult queryResult);

        void Set(string cacheKey, IQueryResult queryResult, long approximateSize);

        bool Enabled { get; }
    }
}
