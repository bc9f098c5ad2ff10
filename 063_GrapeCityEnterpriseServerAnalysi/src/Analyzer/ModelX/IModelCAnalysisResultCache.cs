/*
 * Declares a cache for model analysis results. ComputeCacheKey turns a model document id, its
 * last-modified value, the aggregation, optional extra configs and the context values into a
 * string key. TryGet and Set then read and write entries under that key.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    interface IModelCAnalysisResultCache
    {
        /// <summary>
        /// 自动计算cache key
        /// </summary>
        string ComputeCacheKey(string modelDocumentId, long lastModified,
          AggregationModel? aggregationModel,
          IReadOnlyDictionary<string, object>? extensiveConfigs,
          string[] userContextValues,
          string[] organizationContextValues
          );

        bool TryGet(string cacheKey, out IAnalysisResultData analysisResult);

        void Set(string cacheKey, IAnalysisResultData result, long? approximateSize);
    }
}
