/*
 * Declares the analysis result cache for stream datasets. Its key inputs match the push-dataset
 * cache, but it has no change notification, and each Set call carries its own relative expiration.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
    internal interface IStreamDatasetAnalysisResultCache
    {
        bool EnableCache { get; }

        string ComputeCacheKey(
            string datasetDocumentId, 
            AggregationModel aggregationModel, 
            IReadOnlyDictionary<string, object> extensiveConfigs);

        bool TryGet(string cacheKey, out IAnalysisResultData analysisResult);

        /// <summary>
        /// Unlike the other result caches, the caller supplies the expiration with every store.
        /// approximateSize may be null.
        /// </summary>
        void Set(string cacheKey, IAnalysisResultData result, long? approximateSize, TimeSpan relativeExpiration);
    }
}
