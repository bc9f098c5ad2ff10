/*
 * Declares a cache for analysis results over cached tables. Callers build a key with
 * ComputeCacheKey, look it up with TryGet, and store a computed result with Set under that same
 * key.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT
{
    internal interface ICOTAnalysisResultCache
    {
        /// <summary>
        /// The key takes the data version and the user and organization context values as inputs.
        /// To find an earlier entry, callers must pass the same values in the same order.
        /// </summary>
        string ComputeCacheKey(
            string datasetDocumentId, 
            string cotKey, 
            long dataVersion, 
            AggregationModel aggregationModel, 
            IReadOnlyDictionary<string, object> extensiveConfigs,
            string[] userContextValues,
            string[] organizationContextValues);

        bool TryGet(string cacheKey, out IAnalysisResultData analysisResult);

        /// <summary>
        /// approximateSize is nullable, so a result can be stored without a size.
        /// </summary>
        void Set(string cacheKey, IAnalysisResultData result, long? approximateSize);
    }
}
