/*
 * Declares the analysis cache contract: three get-or-add lookups keyed by the cache key structs.
 * Their factories run on a miss and, for datasets and query results, also return the entry size.
 * DatasetContextProperties carries the user and organization context properties.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal struct DatasetContextProperties
    {
        //Used as query result cache keys.
        public string[] UserContextProperties;
        public string[] OrganizationContextProperties;
    }
    internal interface IAnalysisServiceCache
    {
        DataSetDocument GetOrAddDataset(DatasetModelCacheKey key, System.Func<(DataSetDocument dst , long size)> add);
        IReadOnlyList<SourceTable> GetOrAddQueryResult(DbdQueryResultCacheKey key, System.Func<(IReadOnlyList<SourceTable>, long size)> add);
        DatasetContextProperties GetOrAddDatasetContextProperties(DatasetContextPropertiesCacheKey key, System.Func<DatasetContextProperties> add);
    }
}
