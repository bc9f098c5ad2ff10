/*
 * Declares the analysis result cache for push datasets. EnableCache gates its use, ComputeCacheKey
 * builds a key, and TryGet and Set read and write under that key. NotifyChanges takes a push
 * dataset document id.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset
{
    internal interface IPushDatasetAnalysisResultCache
    {
        bool EnableCache { get; }

        /// <summary>
        /// Unlike the cached-table cache, this key takes no data version and no user or
        /// organization context values.
        /// </summary>
        string ComputeCacheKey(
            string datasetDocumentId, 
            AggregationModel aggregationModel, 
            IReadOnlyDictionary<string, object> extensiveConfigs);

        bool TryGet(string cacheKey, out IAnalysisResultData analysisResult);

        void Set(string cacheKey, IAnalysisResultData result, long? approximateSize);

        /// <summary>
        /// Takes only a document id, not a cache key, so it refers to a dataset rather than to one
        /// entry.
        /// </summary>
        void NotifyChanges(string pushDatasetDocumentId);
    }
}
