/*
 * Builds cache keys for dataset data, single columns, named assets and user context filter
 * factories, and reads or fills them through IDatasetCache. Each public method first works out an
 * effective tenant id: for a dataset that is not multi-tenant it is empty, so all tenants share
 * one entry. The dataset and the filter factory are loaded from IDatasetService on a miss and
 * stored only if not null. Columns and named assets are only read or written here. Every stored
 * entry is registered under the dataset and effective tenant, so a CotInvalidated notification for
 * that pair evicts it.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Dashboards.Core.Aggregation;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using GrapeCity.Enterprise.Dataset.Facade;
using System;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Dashboards.Core.Caching
{
    public class DatasetCachingService:IDatasetCachingService {

        private IDatasetService _datasetService;
        private IDatasetCache _cache;
        
        /// <summary>
        /// Key for one column of a dataset. Two keys are equal only when dataset, tenant, column
        /// and sub-column type all match.
        /// </summary>
        private class ColumnCacheIdentifier {
            public string DatasetId {get;set;}
            public string TenantId {get;set;}
            public string ColumnId {get;set;}
            public SubColumnTypes SubColumnType {get;set;}

            public ColumnCacheIdentifier(string datasetId, string tenantId, string columnId, SubColumnTypes subColulmnType = SubColumnTypes.None) {
                DatasetId = datasetId;
                TenantId = tenantId;
                ColumnId = columnId;
                SubColumnType = subColulmnType;
            }
            public override bool Equals(object obj) {
                var c = obj as ColumnCacheIdentifier;
                return c != null && DatasetId == c.DatasetId && ColumnId == c.ColumnId && SubColumnType == c.SubColumnType && TenantId == c.TenantId;
            }
            public override int GetHashCode() {
                // Hashes the four fields as a value tuple, which stays consistent with Equals.
                return (DatasetId, TenantId, ColumnId, SubColumnType).GetHashCode();
            }
        }
        /// <summary>
        /// Key for a named asset of a dataset. GetDatasetAsync uses an empty asset id for the
        /// dataset itself.
        /// </summary>
        private class AssetCacheIdentifier {
            public string DatasetId {get;set;}
            public string TenantId {get;set;}
            public string AssetId {get;set;}
            public AssetCacheIdentifier(string datasetId, string tenantId, string assetId) {
                DatasetId = datasetId;
                TenantId = tenantId;
                AssetId = assetId;
            }
            public override bool Equals(object obj) {
                var c = obj as AssetCacheIdentifier;
                return c != null && DatasetId == c.DatasetId && TenantId == c.TenantId && AssetId == c.AssetId;
            }
            public override int GetHashCode() {
                // Concatenating the fields lets ("ab","c","") and ("a","bc","") hash alike, but
                // Equals still tells them apart.
                var keySeed = DatasetId + TenantId + AssetId;
                return string.IsNullOrEmpty(keySeed) ? 0 : keySeed.GetHashCode();
            }
        }
        /// <summary>
        /// Key built from the dataset id alone, so it does not vary by tenant.
        /// </summary>
        private class ContextFilterFactoryCacheIdentifier {
            public string DatasetId {get;set;}
            public ContextFilterFactoryCacheIdentifier(string datasetId) {
                DatasetId = datasetId;
            }
            public override bool Equals(object obj) {
                var c = obj as ContextFilterFactoryCacheIdentifier;
                return c != null && DatasetId == c.DatasetId;
            }
            public override int GetHashCode() {
                return string.IsNullOrEmpty(this.DatasetId) ? 0 : DatasetId.GetHashCode();
            }
        }
        public const string NAME = "DatasetCachingService";
        public DatasetCachingService(IDatasetService datasetService, IDatasetCache cache) {
            _datasetService = datasetService ?? throw new ArgumentNullException("datasetService");
            _cache = cache ?? throw new ArgumentNullException("cache");
        }

        public DataColumn GetDataColumn(string datasetId, string tenantId, string columnId, SubColumnTypes subColulmnType = SubColumnTypes.None) {
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            var key = new ColumnCacheIdentifier(datasetId, effectiveTenantId, columnId, subColulmnType);
            return _cache.GetAsset<DataColumn>(key);
        }

        public async Task<DfDataset> GetDatasetAsync(string datasetId, string tenantId) {
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            // The empty asset id marks the whole dataset, so GetAsset or SetAsset called with
            // assetId "" reads or replaces this same entry.
            var id = new AssetCacheIdentifier(datasetId, effectiveTenantId, string.Empty);
            var dataset = _cache.GetAsset<DfDataset>(id);
            if(dataset == null) {
                // Task.FromResult runs GetIndexedData synchronously on the calling thread, so the
                // await completes at once.
                var data = await Task.FromResult(_datasetService.GetIndexedData(datasetId, effectiveTenantId));
                // A null result is not cached, so the next call asks the service again.
                if(data != null) {
                    dataset = new DfDataset(datasetId, data);
                    _cache.SetAsset<DfDataset>(dataset, id, datasetId, effectiveTenantId);
                }
            }
            return dataset;
        }
        public IUserContextFilterFactory GetUserContextFilterFactory(string datasetId, string tenantId) {
            // The key ignores the tenant, so every tenant of the dataset gets the same cached
            // factory. Eviction is still registered under the effective tenant of the call that
            // first stored it.
            var id = new ContextFilterFactoryCacheIdentifier(datasetId);
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            var factory = _cache.GetAsset<IUserContextFilterFactory>(id);
            if(factory == null) {
                factory = _datasetService.GetUserContextFilterFactory(datasetId);
                if(factory != null) {
                    _cache.SetAsset<IUserContextFilterFactory>(factory, id, datasetId, effectiveTenantId);
                }
            }
            return factory;
        }

        public void SetDataColumn(DataColumn column, string datasetId, string tenantId, string columnId, SubColumnTypes subColulmnType = SubColumnTypes.None) {
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            var key = new ColumnCacheIdentifier(datasetId, effectiveTenantId, columnId, subColulmnType);
            _cache.SetAsset<DataColumn>(column, key, datasetId, effectiveTenantId);
        }

        public dynamic GetAsset(string datasetId, string tenantId, string assetId) {
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            var key = new AssetCacheIdentifier(datasetId, effectiveTenantId, assetId);
            return _cache.GetAsset<dynamic>(key);
        }
        public void SetAsset(string datasetId, string tenantId, string assetId, dynamic asset) {
            var effectiveTenantId = GetEffectiveTenantId(datasetId, tenantId);
            var key = new AssetCacheIdentifier(datasetId, effectiveTenantId, assetId);
            _cache.SetAsset<dynamic>(asset, key, datasetId, effectiveTenantId);
        }

        private string GetEffectiveTenantId(string datasetId, string tenantId) {
            // Called on every cache access, so each get or set costs one service lookup.
            var isMultiTenant = _datasetService.IsMultiTenantDataset(datasetId);
            if(!isMultiTenant) {
                return string.Empty;
            }
            return tenantId;
        }
    }
}
