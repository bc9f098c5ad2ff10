/*
 * Declares a cache for analysis results that also varies with a dashboard. The key adds a
 * dashboard id and that dashboard's last-modified value to the model inputs. Set takes a required
 * relative expiration beside the optional size estimate.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX
{
    interface IModelXAnalysisResultCache
    {
        /// <summary>
        /// 自动计算cache key
        /// </summary>
        string ComputeCacheKey(string dashboardId, long dashboardLastModified,
          string modelDocumentId,
          AggregationModel? aggregationModel,
          IReadOnlyDictionary<string, object>? extensiveConfigs,
          string[] userContextValues,
          string[] organizationContextValues
          );

        bool TryGet(string cacheKey, out IAnalysisResultData analysisResult);

        void Set(string cacheKey, IAnalysisResultData result, long? approximateSize, TimeSpan relativeExpiration);
    }
}
