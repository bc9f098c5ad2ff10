/*
 * Serves dashboard queries against a dataset's cached copy in an analysis database. Entry metadata
 * is put together from storage records: the document, the dataset record, a search entry and the
 * cache entry. It is checked for readability before any query runs. A one-entity analysis model is
 * then built over the cached table, optionally through a SELECT that restores nulls and applies
 * the user's contextual security filter. Aggregation models or WAX text are compiled through the
 * DAX engine into SQL and run over a MonetDB connection, and aggregation results are cached under
 * keys that include the data version and the user's context claim values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using System.Data.Common;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Dataset.COT;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using GrapeCity.Enterprise.Storage.Extension;
using Newtonsoft.Json;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Security.AccessControl;
using Microsoft.AspNetCore.Http;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.CotManager.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Processor;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.COT {
    /// <summary>
    /// Holds the current principal, the DbUser built from it, the tenant id and the collaborators,
    /// all fixed in the constructor; each operation opens its own storage session instead of
    /// keeping one.
    /// </summary>
    internal class COTAnalyzer : ICOTAnalyzer {
        /// <summary>
        /// JSON shape of one stored column, with named properties; DecodeColumns tries this shape
        /// first.
        /// </summary>
        private class StructuredColumnDescription {
            public string ColumnName { get; set; }
            public COTEntryColumnType DataType { get; set; }
            public bool? isContainTimeZone { get; set; }

            public COTEntryColumnDataVizAIHint dataVizAIHint { get; set; }
            public bool? HasNullValues { get; set; }

            /// <summary>
            /// A description without ColumnName is how DecodeColumns notices that the JSON used the
            /// Item1..Item5 keys instead, because those keys leave this property null.
            /// </summary>
            public bool IsValid() {
                return !string.IsNullOrEmpty(this.ColumnName);
            }
        }

        /// <summary>
        /// Positional JSON shape of a column with Item1..Item5 keys; each item corresponds to the
        /// property in the same position of the named shape.
        /// </summary>
        private class StructuredColumnDescription_V51 {
            public string Item1 { get; set; }
            public COTEntryColumnType Item2 { get; set; }
            public bool? Item3 { get; set; }
            public COTEntryColumnDataVizAIHint Item4 { get; set; }
            public bool? Item5 { get; set; }

            /// <summary>
            /// Copies Item1..Item5 one to one, so both stored shapes decode into the same named
            /// description.
            /// </summary>
            public StructuredColumnDescription MigrateToVerion60() {
                return new StructuredColumnDescription {
                    ColumnName = this.Item1,
                    DataType = this.Item2,
                    isContainTimeZone = this.Item3,
                    dataVizAIHint = this.Item4,
                    HasNullValues = this.Item5
                };
            }
            public bool IsValid() {
                return !string.IsNullOrEmpty(this.Item1);
            }
        }

        /// <summary>
        /// Cache-entry metadata returned to callers; GetEntryMetaImpl fills it either from a stored
        /// cache entry or as an Absent placeholder with CanRead false, null Columns and -1
        /// counters.
        /// </summary>
        private class EntryMeta : ICOTEntryMeta {
            public string CotKey { get; set; }
            public string DatasetDocumentId { get; set; }
            public string DatasetDocumentTitle { get; set; }
            public COTEntryStatus EntryStatus { get; set; }
            IReadOnlyList<ICOTEntryColumn> ICOTEntryMeta.Columns => this.Columns;
            public List<EntryColumn> Columns { get; set; }
            public DateTime Created { get; set; }
            public DateTime LastUpdated { get; set; }
            public bool CanRead { get; set; }
            public long RowCount { get; set; }
            public bool? HasContextualFilters { get; set; }
            public bool? HasSortColumns { get; set; }
            public string LastErrorData { get; set; }
            public int LastErrorCode { get; set; }
            public long DataVersion { get; set; }
        }

        /// <summary>
        /// One cached column decoded from the stored JSON; its methods translate the column type
        /// and hint into the enums used by the analysis model and query layers.
        /// </summary>
        private class EntryColumn : ICOTEntryColumn {
            public string Name { get; set; }
            public COTEntryColumnType Type { get; set; }

            public bool? IsContainTimeZone { get; set; }

            public COTEntryColumnDataVizAIHint DataVizAIHint { get; set; }

            /// <summary>
            /// Null means the null status is unknown; CreateDataAnalysisModel then reads every
            /// column through a null-marker CASE expression and marks the attribute nullable.
            /// </summary>
            public bool? ContainsNullValues { get; internal set; }

            /// <summary>
            /// Maps the column type one to one onto ColumnLogicalDataType; any enum value not
            /// listed throws code 79012 instead of falling back.
            /// </summary>
            public CotColumn Convert() {
                var colAttr = new CotColumn() { Name = this.Name };
                switch (this.Type) {
                case COTEntryColumnType.Boolean: colAttr.LogicalDataType = ColumnLogicalDataType.Bool; break;
                case COTEntryColumnType.DateTime: colAttr.LogicalDataType = ColumnLogicalDataType.DateTime; break;
                case COTEntryColumnType.Date: colAttr.LogicalDataType = ColumnLogicalDataType.Date; break;
                case COTEntryColumnType.Datetimeoffset: colAttr.LogicalDataType = ColumnLogicalDataType.Datetimeoffset; break;
                case COTEntryColumnType.GUID: colAttr.LogicalDataType = ColumnLogicalDataType.Guid; break;
                case COTEntryColumnType.Number: colAttr.LogicalDataType = ColumnLogicalDataType.Number; break;
                case COTEntryColumnType.Text: colAttr.LogicalDataType = ColumnLogicalDataType.Text; break;
                case COTEntryColumnType.Binary: colAttr.LogicalDataType = ColumnLogicalDataType.Binary; break;
                default: throw new AnalysisServiceException("Unrecognized enumeration value COTEntryColumnType." + this.Type.ToString() + ".") { ErrorCode = 79012 };
                }
                return colAttr;
            }

            /// <summary>
            /// CLR type recorded on model attributes: Date and Datetimeoffset both map to DateTime
            /// and Number maps to Double. Unlisted values throw 79012.
            /// </summary>
            public Type GetCLRDataType() {
                switch (this.Type) {
                case COTEntryColumnType.Boolean: return typeof(bool);
                case COTEntryColumnType.DateTime: return typeof(DateTime);
                case COTEntryColumnType.Date: return typeof(DateTime);
                case COTEntryColumnType.Datetimeoffset: return typeof(DateTime);
                case COTEntryColumnType.GUID: return typeof(Guid);
                case COTEntryColumnType.Number: return typeof(Double);
                case COTEntryColumnType.Text: return typeof(string);
                case COTEntryColumnType.Binary: return typeof(byte);
                default: throw new AnalysisServiceException("Unrecognized enumeration value COTEntryColumnType." + this.Type.ToString() + ".") { ErrorCode = 79012 };
                }
            }

            /// <summary>
            /// Unlike Convert and GetCLRDataType, an unlisted type yields Unknown here instead of
            /// throwing; GUID becomes Uid.
            /// </summary>
            public AttributeLogicalDataType ConvertCOTEntryColumnTypeToAttributeLogicalDataType() {
                switch (this.Type) {
                case COTEntryColumnType.Boolean: return AttributeLogicalDataType.Bool;
                case COTEntryColumnType.DateTime: return AttributeLogicalDataType.DateTime;
                case COTEntryColumnType.Date: return AttributeLogicalDataType.Date;
                case COTEntryColumnType.Datetimeoffset: return AttributeLogicalDataType.Datetimeoffset;
                case COTEntryColumnType.GUID: return AttributeLogicalDataType.Uid;
                case COTEntryColumnType.Number: return AttributeLogicalDataType.Number;
                case COTEntryColumnType.Text: return AttributeLogicalDataType.Text;
                case COTEntryColumnType.Binary: return AttributeLogicalDataType.Binary;
                default: return AttributeLogicalDataType.Unknown;
                }
            }

            /// <summary>
            /// Any hint not listed, including the enum's default value, becomes None.
            /// </summary>
            public GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint ConvertCOTEntryColumnDataVizAIHintToDataVizAIHint() {
                switch (this.DataVizAIHint) {
                case COTEntryColumnDataVizAIHint.Location: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.Location;
                case COTEntryColumnDataVizAIHint.Ratio: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.Ratio;
                case COTEntryColumnDataVizAIHint.YearSeries: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.YearSeries;
                case COTEntryColumnDataVizAIHint.QuarterSeries: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.QuarterSeries;
                case COTEntryColumnDataVizAIHint.MonthSeries: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.MonthSeries;
                case COTEntryColumnDataVizAIHint.DaySeries: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.DaySeries;
                default: return GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataVizAIHint.None;
                }
            }
        }
        private class CotMeta : ICotMeta {
            public string QuotedSchemaAndName { get; set; }
            ICotColumn[] ICotMeta.Columns => this.Columns;
            public CotColumn[] Columns { get; set; }
            public bool? SupportSortColumns { get; set; }
        }

        private class CotColumn : ICotColumn {
            public string Name { get; set; }
            public ColumnLogicalDataType LogicalDataType { get; set; }
        }

        /// <summary>
        /// Names of the user-context and organization-context properties that the dataset's
        /// contextual filters refer to; FillContextValues accepts null for either array.
        /// </summary>
        private struct DatasetContextProperties {
            public string[] UserContextProperties { get; set; }
            public string[] OrganizationContextProperties { get; set; }
        }

        /// <summary>
        /// Output of one query compilation: SQL with its parameters, plus Handler, which is applied
        /// to the data reader after execution. ModelId links a result back to its aggregation
        /// sub-model.
        /// </summary>
        private class BuildResult {
            public string ModelId { get; set; }
            public string SQL { get; set; }
            public Func<IDataReader, IDataReader> Handler { get; set; }
            public IEnumerable<IQueryParameter> Parameters { get; set; }
            public IReadOnlyList<string> Entities { get; set; }
        }


        private readonly ClaimsPrincipal _httpUser;
        /// <summary>
        /// Wraps the principal for storage sessions and carries the extended info from which the
        /// tenant id is read.
        /// </summary>
        private readonly DbUser _user;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger<COTAnalyzer> _logger;

        private readonly IStorageSessionFactory _sessionFactory;
        /// <summary>
        /// Taken from the principal's tenant$id claim; null when absent, and multi-tenant datasets
        /// are then refused with 79001.
        /// </summary>
        private readonly string _currentTenantId;
        private readonly Belrovan.CotManager.Facade.IMonetDbClusterAdapter _monetDbClusterAdapter;
        private readonly ICotUseRecordService _cotUseRecordService;
        /// <summary>
        /// Stores analysis result data per cache key; it is filled by the onSuccess callbacks
        /// registered in the aggregation Analyze.
        /// </summary>
        private readonly ICOTAnalysisResultCache _analysisResultCache;

        /// <summary>
        /// Constructor used through dependency injection. It takes the principal from the current
        /// HTTP context, so a missing context or user makes the chained constructor throw
        /// ArgumentNullException.
        /// </summary>
        public COTAnalyzer(IHttpContextAccessor httpContextAccessor, IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory, IConfiguration configuration, ICOTAnalysisResultCache resultCache, Belrovan.CotManager.Facade.IMonetDbClusterAdapter monetDbClusterAdapter, ICotUseRecordService cotUseRecordService)
            : this(httpContextAccessor?.HttpContext?.User, sessionFactory, loggerFactory, configuration, resultCache, monetDbClusterAdapter, cotUseRecordService) {
        }


        /// <summary>
        /// Row cap shared by the result provider, the JSON-to-DAX builder and raw-table SQL limits;
        /// 10000 unless configuration overrides it.
        /// </summary>
        private readonly long _maxQueryDataRows = 10000L;
        internal COTAnalyzer(ClaimsPrincipal user, IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory, IConfiguration configuration, ICOTAnalysisResultCache resultCache, Belrovan.CotManager.Facade.IMonetDbClusterAdapter monetDbClusterAdapter, ICotUseRecordService cotUseRecordService) {
            this._httpUser = user ?? throw new ArgumentNullException(nameof(user));
            this._user = new DbUser(this._httpUser);
            this._loggerFactory = loggerFactory;
            this._logger = loggerFactory?.CreateLogger<COTAnalyzer>() ?? NullLogger<COTAnalyzer>.Instance;
            this._sessionFactory = sessionFactory;

            // A missing or empty setting keeps 10000; any other value must parse as a long,
            // otherwise long.Parse throws and construction fails.
            var max = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
            if (!string.IsNullOrEmpty(max)) {
                this._maxQueryDataRows = long.Parse(max);
            }
            this._analysisResultCache = resultCache;

            // Get current tenant id.
            if (this._user.ExtendedInfo.TryGetValue("Claims", out var claimsObj)
                && claimsObj as IEnumerable<Claim> is { } claims
                && claims.FirstOrDefault(c => c.Type == "tenant$id") is { } tenantIdClaim) {
                // Claims come from the DbUser extended info under the key Claims; when several
                // tenant$id claims exist, the first one is used.
                this._currentTenantId = tenantIdClaim.Value;
            } else {
                this._currentTenantId = null;
            }

            this._monetDbClusterAdapter = monetDbClusterAdapter;
            this._cotUseRecordService = cotUseRecordService;
        }

        public void Hello() {
        }

        /// <summary>
        /// return the max query data row number from appsettings.json
        /// </summary>
        public long MaxQueryDataRows => this._maxQueryDataRows;

        /// <summary>
        /// return the COT('In Memory') of the specified dataset source.
        /// </summary>
        /// <param name="datasetDocumentId"></param>
        /// <returns></returns>
        public async Task<ICOTEntryMeta> GetEntryMeta(string datasetDocumentId) {
            return await GetEntryMetaImpl(datasetDocumentId);
        }

        /// <summary>
        /// The COT entries of every cached dataset the user can see; datasets without an entry are
        /// left out.
        /// </summary>
        public async Task<IReadOnlyList<ICOTEntryMeta>> ListEntries() {
            // Works in two phases: ids are collected and that session closed, then each id is
            // resolved through GetEntryMetaImpl, which opens its own session.
            List<string> datasetDocumentIds;
            using (var exeSession = this.OpenExecuteSession()) {
                // Matches dataset documents whose extension is cdst, written with or without the
                // leading dot.
                var datasets = exeSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                    .Where(d => d.Value.FileExt == "cdst" || d.Value.FileExt == ".cdst")
                    .Select(d => d.Id);
                datasetDocumentIds = await exeSession.AsAsync(datasets).ToListAsync();
            }
            var entries = new List<ICOTEntryMeta>();
            foreach (var datasetDocumentId in datasetDocumentIds) {
                // Only null results, which come from a missing document or dataset record, are
                // skipped; a dataset with no cache entry is still listed as an Absent placeholder.
                // A multi-tenant dataset seen without a current tenant throws 79001 and ends the
                // whole listing.
                if (await GetEntryMetaImpl(datasetDocumentId) is { } entry) {
                    entries.Add(entry);
                }
            }
            return entries;
        }

        /// <summary>
        /// Each split sub-model is served from the result cache when its key matches. Otherwise a
        /// deferred query task is registered. All tasks are awaited together before the combined
        /// result is returned.
        /// </summary>
        public async Task<IAnalysisResult> Analyze(string dashboardId, string datasetDocumentId, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null) {
            var entry = await this.ValidateEntryMetaAsync(datasetDocumentId);
            // Each sub-model is keyed, cached and compiled on its own; GetSingleModelId ties its
            // compiled SQL and its result back to it.
            var aggregationModels = AggregationModelExtension.Split(queryModel);

            // Claim values are resolved up front because they are part of the cache key: users
            // whose claims differ get separate entries, and a missing claim fails with 79015 or
            // 79016 before any query runs.
            var contextProperties = await this.ParseContextPropertiesAsync(datasetDocumentId, entry);
            var (userValues, orgValues) = FillContextValues(contextProperties, this._httpUser);

            var resultProvider = new AnalysisResultProvider(this._maxQueryDataRows);
            var datasetModel = (DataSetDocument)null;
            var dbInfo = (AnalysisDbInfo?)null;
            using (var exeSession = this.OpenExecuteSession()) {
                foreach (var aggregationModel in aggregationModels) {
                    // DataVersion is the entry's row version, so after the cached data changes
                    // version, new keys are computed and older results no longer match.
                    var cacheKey = _analysisResultCache.ComputeCacheKey(datasetDocumentId, entry.CotKey, entry.DataVersion, aggregationModel, extensiveConfigs, userValues, orgValues);

                    if (_analysisResultCache.TryGet(cacheKey, out var cachedResultData)) {
                        resultProvider.AddCachedData(cacheKey, aggregationModel.GetSingleModelId(), cachedResultData);
                        continue;
                    }

                    // The dataset document and database info are loaded lazily, once, and shared
                    // by every sub-model that misses the cache; when every sub-model hits, neither
                    // is fetched.
                    if (datasetModel is null) {
                        datasetModel = await exeSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(datasetDocumentId);
                    }
                    if (dbInfo is null) {
                        // Connection info for the cached table, looked up by the fixed schema name
                        // and the entry's CotKey.
                        dbInfo = await this._monetDbClusterAdapter.Get("cyravex", entry.CotKey);
                    }

                    // A new model with fresh entity and attribute ids is built for each missed
                    // sub-model instead of being shared between them.
                    var modelContent = this.CreateDataAnalysisModel(dbInfo, entry, datasetModel);
                    var (aggregationModelExt, extensiveConfigsExt) = this.AdjustAggregationModel(
                            aggregationModel, modelContent, entry, dbInfo, extensiveConfigs);
                    // Only a delegate is created here; compilation and query execution happen when
                    // the result provider invokes it.
                    var task = this.CreateAnalysisTask(modelContent, aggregationModelExt, extensiveConfigsExt);
                    // Writes a finished result, with the size reported for it, into the cache
                    // under this sub-model's key.
                    var onSuccess = (Action<IAnalysisResultData, long>)((data, size) => _analysisResultCache.Set(cacheKey, data, size));
                    // The pivot flag is decided per sub-model; a null or empty Pivots list counts
                    // as not pivot.
                    resultProvider.AddModelData(cacheKey, aggregationModel.GetSingleModelId(), task, onSuccess, this.IsPivotTable(aggregationModel));
                }
                // The execute session stays open until every registered task has finished.
                await resultProvider.WaitAllTasks();
                // The last-used time is recorded without awaiting, so its outcome does not hold
                // back the result returned below.
                _ = this._cotUseRecordService.AddOrUpdateLastUsedTimeAsync(entry.CotKey, null);
                var analysisResult = resultProvider.GetResult();
                resultProvider.DebugLog(this._logger, "COT");
                return analysisResult;
            }
        }

        /// <summary>
        /// Runs WAX text against the cached table and returns the open connection and reader, which
        /// the caller then owns and must dispose. Context claims are still checked, so a missing
        /// one fails with 79015 or 79016, and the security filter still applies, but results are
        /// not cached.
        /// </summary>
        public async Task<(IDbConnection connection, IDataReader dataReader)> Analyze(string datasetDocumentId, string wax) {
            var entry = await this.ValidateEntryMetaAsync(datasetDocumentId);
            var contextProperties = await this.ParseContextPropertiesAsync(datasetDocumentId, entry);
            var (userValues, orgValues) = FillContextValues(contextProperties, this._httpUser);
            var resultProvider = new AnalysisResultProvider(this._maxQueryDataRows);
            var datasetModel = (DataSetDocument)null;
            var dbInfo = (AnalysisDbInfo?)null;
            using (var exeSession = this.OpenExecuteSession()) {
                if (datasetModel is null) {
                    datasetModel = await exeSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(datasetDocumentId);
                }
                if (dbInfo is null) {
                    dbInfo = await this._monetDbClusterAdapter.Get("cyravex", entry.CotKey);
                }
                var dataModel = CreateDataAnalysisModel(dbInfo, entry, datasetModel);
                try {
                    // Build errors, open failures raised as 79006 and execution failures all leave
                    // this block as 79007, with the original exception as the inner one.
                    var buildResult = BuildWithDAXEngine(dataModel, wax);
                    var (connection, reader) = await this.QueryCOTDataAsync(buildResult, dataModel);
                    // For WAX text the handler is the identity, so the reader comes back exactly
                    // as QueryCOTDataAsync wrapped it.
                    reader = buildResult.Handler(reader);
                    return (connection, reader);
                } catch (Exception e) {
                    var ex = new AnalysisServiceException("Failed to execute command against analysis database.", e) { ErrorCode = 79007 };
                    ex.Data.Add("InnerExceptionMessage", e.Message);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Rebuilds the sub-model with extra info for the database type, then copies the caller's
        /// configs into a new dictionary, which leaves the caller's dictionary unchanged, and adds
        /// the cached-dataset keys.
        /// </summary>
        private (AggregationModel, Dictionary<string, object>) AdjustAggregationModel(AggregationModel aggregationModel, IDataAnalysisModel modelContent, EntryMeta entry, AnalysisDbInfo? dbInfo, IReadOnlyDictionary<string, object> extensiveConfigs) {
            BaseAggregationModelExtraInfoBuilder extraInfoBuilder = AggregationModelExtraInfoBuilderFactory.Create(modelContent, dbInfo?.DatabaseType.ToString());
            // A null HasSortColumns counts as false.
            extraInfoBuilder.AddOtherInfo("HasSortColumns", entry.HasSortColumns == true);
            var aggregationModelExt = extraInfoBuilder.ReBuild(aggregationModel);
            Dictionary<string, object> extensiveConfigsExt = new Dictionary<string, object>();
            if (extensiveConfigs != null) {
                foreach (var item in extensiveConfigs) {
                    extensiveConfigsExt.Add(item.Key, item.Value);
                }
            }
            // COT_Table gets the same trimmed title that CreateDataAnalysisModel uses as the
            // entity name. Dictionary.Add throws ArgumentException if the caller already supplied
            // COT_Table, CustomAttributeExt or IsCachedDataset.
            extensiveConfigsExt.Add("COT_Table", ExtensionHelper.TrimReservedKeywordsForWaxEngine(entry.DatasetDocumentTitle));
            if (aggregationModel.CustomAttributes?.Any() == true) {
                extensiveConfigsExt.Add("CustomAttributeExt", extraInfoBuilder.CreateCustomAttributeExts(aggregationModel.CustomAttributes));
            }
            extensiveConfigsExt.Add("IsCachedDataset", true);
            return (aggregationModelExt, extensiveConfigsExt);
        }

        /// <summary>
        /// Builds a one-entity model over the cached table. The entity is named from the trimmed
        /// dataset title and bound to the table or to a SELECT over it. It gets one attribute per
        /// column, plus a _sort attribute per text column when the entry has sort columns.
        /// </summary>
        private IDataAnalysisModel CreateDataAnalysisModel(AnalysisDbInfo? dbInfo, EntryMeta entry, DataSetDocument dataSetDocument) {
            IModelBuilder modelBuilder = ModelBuilderFactory.GetModelBuilder();

            // The single embedded data source; SetDataSource(0) below and DataSources.Single in
            // QueryCOTDataAsync both depend on it being the only one.
            modelBuilder.UseEmbeddedDatasource(new EmbeddedDataSource() { Provider = dbInfo?.DatabaseType.ToString(), ConnectionString = dbInfo?.ConnectionString });

            // Null or empty when the dataset has no contextual filters, otherwise the current
            // user's predicate; building it may throw 79015 to 79018.
            string securityFilterWhereClause = this.GetTableWhereClause(dataSetDocument, entry);
            modelBuilder.AddEntity(ExtensionHelper.TrimReservedKeywordsForWaxEngine(entry.DatasetDocumentTitle),
                entityBuilder => {
                    entityBuilder.SetEntityId(Guid.NewGuid().ToString()).SetDataSource(0);
                    // True when any column's null status is unknown, not when a column holds
                    // nulls; the CASE list then covers every column, including those whose status
                    // is known.
                    bool hasNullContainsColumns = entry.Columns.Any(x => !x.ContainsNullValues.HasValue);
                    bool hasSecurityFilterWhereClause = !string.IsNullOrEmpty(securityFilterWhereClause);
                    // Turns the stored null marker back into SQL null. For a Text column City this
                    // gives case when "City" = marker then null else "City" end as "City", where
                    // the marker text comes from GetNullMarkerTextValue for the column type.
                    IEnumerable<string> columns = entry.Columns.Select(x => $@"case when ""{x.Name}"" = {x.Type.GetNullMarkerTextValue()} then null else ""{x.Name}"" end as ""{x.Name}""");


                    // Sort columns are named after their text column with a _sort suffix and only
                    // enter the SELECT column list; Union also drops duplicate expressions.
                    if (entry.HasSortColumns == true) {
                        var sortColumns = entry.Columns.Where(x => x.Type == COTEntryColumnType.Text);
                        if (sortColumns?.Any() == true) {
                            columns = columns.Union(sortColumns.Select(x => $"\"{x.Name}_sort\""));
                        }
                    }

                    // Four bindings from two flags: the plain table when neither holds, SELECT *
                    // with WHERE for a filter only, the CASE column list for unknown nulls only,
                    // and the CASE list with WHERE when both hold.
                    if (!hasSecurityFilterWhereClause && !hasNullContainsColumns) {
                        entityBuilder.SetBinding($@"""cyravex"".""{entry.CotKey}""", EntityBindingType.Table);
                    } else if (hasSecurityFilterWhereClause && !hasNullContainsColumns) {
                        entityBuilder.SetBinding($@"select * from ""cyravex"".""{entry.CotKey}"" where {securityFilterWhereClause}", EntityBindingType.Query);
                    } else if (!hasSecurityFilterWhereClause && hasNullContainsColumns) {
                        entityBuilder.SetBinding($@"select {Environment.NewLine} {string.Join("," + Environment.NewLine, columns)} {Environment.NewLine} from ""cyravex"".""{entry.CotKey}""", EntityBindingType.Query);
                    } else {
                        entityBuilder.SetBinding($@"select {Environment.NewLine} {string.Join("," + Environment.NewLine, columns)} {Environment.NewLine} from ""cyravex"".""{entry.CotKey}"" where {securityFilterWhereClause}", EntityBindingType.Query);
                    }

                    // Attribute names are trimmed like the entity name, but bindings keep the raw
                    // quoted column name; nullability defaults to true when unknown, and only
                    // DateTime columns are flagged as dates.
                    foreach (var attr in entry.Columns) {
                        entityBuilder.AddAttribute(ExtensionHelper.TrimReservedKeywordsForWaxEngine(attr.Name),
                            attrBuilder => {
                                attrBuilder.SetAttributeId(Guid.NewGuid().ToString())
                                    .SetBinding($@"""{attr.Name}""", GrapeCity.Enterprise.Analysis.Modeling.Abstractions.AttributeBindingType.Column)
                                    .SetCLRDataType(attr.GetCLRDataType().FullName)
                                    .SetDataType(attr.ConvertCOTEntryColumnTypeToAttributeLogicalDataType())
                                    .SetDataVizAIHint(attr.ConvertCOTEntryColumnDataVizAIHintToDataVizAIHint())
                                    .SetIsDate(attr.Type == COTEntryColumnType.DateTime)
                                    .IsNullable(attr.ContainsNullValues ?? true)
                                    .IsContainTimeZone(attr.IsContainTimeZone);
                            });
                    }
                    // Each _sort attribute copies its text column's type, hint and nullability and
                    // binds to the name_sort column.
                    if (entry.HasSortColumns == true) {
                        var sortColumns = entry.Columns.Where(x => x.Type == COTEntryColumnType.Text);
                        if (sortColumns?.Any() == true) {
                            foreach (var attr in sortColumns) {
                                entityBuilder.AddAttribute(ExtensionHelper.TrimReservedKeywordsForWaxEngine(attr.Name) + "_sort",
                                    attrBuilder => {
                                        attrBuilder.SetAttributeId(Guid.NewGuid().ToString())
                                            .SetBinding($@"""{attr.Name}_sort""", GrapeCity.Enterprise.Analysis.Modeling.Abstractions.AttributeBindingType.Column)
                                            .SetCLRDataType(attr.GetCLRDataType().FullName)
                                            .SetDataType(attr.ConvertCOTEntryColumnTypeToAttributeLogicalDataType())
                                            .SetDataVizAIHint(attr.ConvertCOTEntryColumnDataVizAIHintToDataVizAIHint())
                                            .SetIsDate(attr.Type == COTEntryColumnType.DateTime)
                                            .IsNullable(attr.ContainsNullValues ?? true)
                                            .IsContainTimeZone(attr.IsContainTimeZone);
                                    });
                            }
                        }
                    }
                });
            return modelBuilder.Build();
        }

        /// <summary>
        /// Resolves the entry through four lookups: document, dataset record, search entry by
        /// dataset and tenant, then cache entry by key. It returns null for a missing document or
        /// dataset record, and the Absent placeholder for a missing search or cache entry.
        /// </summary>
        private async Task<EntryMeta> GetEntryMetaImpl(string datasetDocumentId) {
            // Makes the method return to its caller before the synchronous lookups below run.
            await Task.Yield();
            using (var exeSession = this.OpenExecuteSession()) {
                var datasetDocEnv = exeSession.Fetch<Grapecity.Enterprise.Server.Storage.Document>(datasetDocumentId);
                if (datasetDocEnv is null) {
                    return null;
                }
                var datasetExtEnv = exeSession.ReadCacheOrFetch<Dataset>("DocId", datasetDocumentId);
                if (datasetExtEnv is null) {
                    return null;
                }
                // Checked before the search-entry lookup, so a user without a tenant does not even
                // get the Absent placeholder of a multi-tenant dataset.
                if (datasetExtEnv.Value.IsMultiTenant && string.IsNullOrEmpty(this._currentTenantId)) {
                    throw new AnalysisServiceException("Current user must belong to a dedicated organization to access COT data of a multi-tenant dataset.") { ErrorCode = 79001 };
                }
                // Single-tenant datasets are looked up with a null tenant id, so all users share
                // one entry; multi-tenant datasets are keyed per tenant.
                var patchedTenantId = datasetExtEnv.Value.IsMultiTenant == false ? null : this._currentTenantId;
                var searchEntryEnv = exeSession.ReadCacheOrFetch<CotSearchEntry>("DatasetIdAndTenantId", datasetDocumentId, patchedTenantId);
                if (searchEntryEnv != null) {
                    var cotEntryEnv = exeSession.ReadCacheOrFetch<CotEntry>("CotKey", searchEntryEnv.Value.CotKey);
                    if (cotEntryEnv != null) {
                        var cot = cotEntryEnv.Value;
                        // CanRead is false for an expired entry even when the search entry allows
                        // reading. A Failed operation is reported as Standby without calling
                        // GetEntryStatus, and Expired becomes Failed there. Timestamps are
                        // converted to local time.
                        return new EntryMeta {
                            CotKey = cot.CotKey,
                            CanRead = searchEntryEnv.Value.CanRead && cot.Operation != CotOperation.Expired,
                            Columns = this.DecodeColumns(cotEntryEnv.Value.GetColumns()).ToList(),
                            Created = cot.CotCreatedAt.LocalDateTime,
                            DatasetDocumentId = datasetDocumentId,
                            DatasetDocumentTitle = datasetDocEnv.Value.Title,
                            EntryStatus = cot.Operation != CotOperation.Failed ? GetEntryStatus(cot) : COTEntryStatus.Standby,
                            LastUpdated = cot.LastUpdated.LocalDateTime,
                            RowCount = cot.RowCount,
                            HasContextualFilters = datasetExtEnv.Value.HasContextualFilters,
                            HasSortColumns = cot.HasSortColumns,
                            LastErrorCode = cot.LastErrorCode,
                            LastErrorData = cot.GetLastErrorData(),
                            DataVersion = cot.RowVersion,
                        };
                    }
                }

                // Placeholder for a dataset without a cache entry; because CanRead is false,
                // ValidateEntryMetaAsync rejects it with 79004, so its null Columns never reach
                // model building.
                return new EntryMeta {
                    CanRead = false,
                    Columns = null,
                    Created = DateTime.MinValue,
                    DatasetDocumentId = datasetDocumentId,
                    DatasetDocumentTitle = datasetDocEnv.Value.Title,
                    EntryStatus = COTEntryStatus.Absent,
                    LastUpdated = DateTime.MinValue,
                    RowCount = -1,
                    HasContextualFilters = false,
                    HasSortColumns = null,
                    LastErrorCode = -1,
                    LastErrorData = null,
                    DataVersion = -1,
                };
            }
        }

        /// <summary>
        /// Opens a MonetDB connection from the model's only data source and runs the SQL with its
        /// parameters. On success it returns the connection together with the wrapped reader, and
        /// the caller takes ownership of both.
        /// </summary>
        private async Task<(IDbConnection connection, IDataReader dataReader)> QueryCOTDataAsync(BuildResult buildResult, IDataAnalysisModel dataModel) {
            var underlyingDataSource = dataModel.DataSources.Single().Read<IEmbeddedDataSource>();
            var con = new GcMonetDBConnection(underlyingDataSource.ConnectionString);
            try {
                // An open failure becomes 79006, with the inner message copied into Data.
                await con.OpenAsync();
            } catch (Exception e) {
                var ex = new AnalysisServiceException("Failed to open connection against analysis database.", e) { ErrorCode = 79006 };
                ex.Data.Add("InnerExceptionMessage", e.Message);
                throw ex;
            }
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = buildResult.SQL;
            _logger.LogTrace(buildResult.SQL);
            // Parameter names and values are always formatted for MonetDB here.
            SetParameters(cmd, buildResult.Parameters, "MonetDB");
            try {
                var reader = await cmd.ExecuteReaderAsync();
                // ReaderConverter wraps the raw reader using the data source's provider name.
                return (con, new ReaderConverter(reader, underlyingDataSource.Provider));
            } catch (Exception e) {
                // On an execution failure the command and connection are disposed here, because
                // the caller never receives them.
                cmd.Dispose();
                con.Dispose();
                var ex = new AnalysisServiceException("Failed to execute command against analysis database.", e) { ErrorCode = 79007 };
                ex.Data.Add("InnerExceptionMessage", e.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds one DbParameter per query parameter. For a ClickHouse provider, compared
        /// case-insensitively, the raw name is kept; any other provider gets the name formatted by
        /// its syntax provider.
        /// </summary>
        private void SetParameters(DbCommand cmd, IEnumerable<IQueryParameter> Parameters, String providerName) {
            var syntaxProv = SyntaxProviderFactory.GetSyntaxProvider(providerName);
            foreach (var queryParameter in Parameters) {
                var param = cmd.CreateParameter();
                param.ParameterName = "ClickHouse".ToLower().Equals(providerName.ToLower()) ? queryParameter.Name : queryParameter.GetParameterName(syntaxProv);
                // A TypeName of object means no concrete type is declared, so the value is
                // converted from DataType alone; otherwise TypeName also guides the conversion.
                param.Value = queryParameter.TypeName == typeof(object)
                    ? ParameterValueConverter.ConvertParameterValue(queryParameter.DataType, queryParameter.Value, providerName)
                    : ParameterValueConverter.ConvertParameterValue(queryParameter.TypeName, queryParameter.DataType, queryParameter.Value, providerName);

                cmd.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Captures the model, sub-model and configs in a deferred delegate; the result provider
        /// decides when it runs.
        /// </summary>
        private Func<Task<(IDbConnection, IDataReader)>> CreateAnalysisTask(IDataAnalysisModel dataModel, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs) {
            return async () => {
                // Compilation sits outside the try, so its errors surface unwrapped, unlike query
                // errors.
                var buildResults = this.BuildWithDAXEngine(dataModel, queryModel, extensiveConfigs);
                try {
                    // Single throws when no compiled result, or more than one, carries this
                    // sub-model's id; that case is reported as 79007 like an execution failure.
                    var buildResult = buildResults.Single(r => r.ModelId == queryModel.GetSingleModelId());
                    var (connection, reader) = await this.QueryCOTDataAsync(buildResult, dataModel);
                    reader = buildResult.Handler(reader);
                    return (connection, reader);
                } catch (Exception e) {
                    var ex = new AnalysisServiceException("Failed to execute command against analysis database.", e) { ErrorCode = 79007 };
                    ex.Data.Add("InnerExceptionMessage", e.Message);
                    throw ex;
                }
            };
        }

        /// <summary>
        /// Compiles WAX text: the statement is parsed, built into a query table by the DAX engine
        /// and turned into SQL with parameters. No row limit and no global filter are applied on
        /// this path.
        /// </summary>
        private BuildResult BuildWithDAXEngine(IDataAnalysisModel dataModel, String wax) {

            IPathFinder pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);
            AnalysisModelContext modelContext = new AnalysisModelContext(dataModel, pathFinder, _loggerFactory);
            QueryModelActuator executeEngine = new QueryModelActuator(modelContext, _loggerFactory);
            GcDaxEngine daxEngine = new GcDaxEngine(modelContext);
            var queryStatement = DaxParser.ParseQueryStatement(wax);
            QueryTable queryTable = daxEngine.Build(queryStatement);
            var temp = executeEngine.BuildQueryModel(queryTable);
            // ModelId is empty and the handler is the identity, because raw WAX has no sub-model
            // and no reader post-processing.
            return new BuildResult() { ModelId = String.Empty, SQL = temp.Query, Handler = x => x, Entities = temp.Entities?.ToList(), Parameters = temp.Parameters };
        }

        /// <summary>
        /// Compiles one aggregation sub-model into one or more SQL statements. Calculated columns
        /// are preprocessed before the model context is created, and the global filter is set on
        /// the actuator before any table is turned into SQL.
        /// </summary>
        private List<BuildResult> BuildWithDAXEngine(IDataAnalysisModel dataModel, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs) {
            IPathFinder pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);

            var preprocessor = new CalculatedColumnPreprocessor(null);
            preprocessor.Process(dataModel, pathFinder, queryModel, extensiveConfigs);

            AnalysisModelContext modelContext = new AnalysisModelContext(dataModel, pathFinder, _loggerFactory);
            QueryModelActuator executeEngine = new QueryModelActuator(modelContext, _loggerFactory);
            // The row cap is narrowed to int for the builder.
            var jsonToDaxBuilder = new JsonToDaxBuilder(modelContext, (int)_maxQueryDataRows, _loggerFactory);
            GcDaxEngine daxEngine = new GcDaxEngine(modelContext);
            JsonQueryModelBuilder jsonQueryModelBuilder = new JsonQueryModelBuilder(modelContext, _loggerFactory);
            // Global filters and parameters taken from the sub-model's Filters apply to every
            // query table built below.
            var (globalFilter, globalParameter) = jsonQueryModelBuilder.ParseGolbalFilter(queryModel.Filters);
            executeEngine.SetGlobalFilter(globalFilter, globalParameter);

            return jsonToDaxBuilder.Build(queryModel, extensiveConfigs)
                .Select(x => {
                    this._logger.LogTrace("Dashboard query WAX generated =====> \n {0}", x.ToDaxString());
                    QueryTable queryTable = daxEngine.Build(x.QueryStatement);
                    // Raw tables are limited to one row above the cap, for example 10001 rows for
                    // the default 10000, so a result that exceeds the cap still returns one extra
                    // row.
                    if (x.TableType == GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine.TableType.RawTable) {
                        queryTable.Limit = _maxQueryDataRows + 1;
                    }

                    var ret = executeEngine.BuildQueryModel(queryTable);
                    this._logger.LogTrace("Dashboard query SQL generated from WAX =====> \n {0}", ret.Query);
                    return new BuildResult() { ModelId = x.ModelID, SQL = ret.Query, Handler = x.Handler, Entities = ret.Entities?.ToList(), Parameters = ret.Parameters };
                }).ToList();
        }

        /// <summary>
        /// Maps the cache entry's current operation to the status shown to callers: appending is
        /// Updating, overwriting is Refreshing and Expired is Failed. Any other value throws 79013.
        /// </summary>
        private static COTEntryStatus GetEntryStatus(CotEntry entry) {
            switch (entry.Operation) {
            case CotOperation.Standby:
                return COTEntryStatus.Standby;
            case CotOperation.AppendData:
                return COTEntryStatus.Updating;
            case CotOperation.Create:
                return COTEntryStatus.Creating;
            case CotOperation.Overwrite:
                return COTEntryStatus.Refreshing;
            case CotOperation.Expired:
                return COTEntryStatus.Failed;
            default:
                throw new AnalysisServiceException("Unrecognized enumeration value CotOperation." + entry.Operation.ToString() + ".") { ErrorCode = 79013 };
            }
        }

        /// <summary>
        /// Decodes the stored column JSON. The named shape is tried first; if any description lacks
        /// ColumnName, the whole text is reparsed in the Item1..Item5 shape and migrated. For
        /// example, the text [] yields an empty array.
        /// </summary>
        private EntryColumn[] DecodeColumns(string clob) {
            var colDesc = default(List<StructuredColumnDescription>);
            try {
                colDesc = JsonConvert.DeserializeObject<List<StructuredColumnDescription>>(clob);
                var containSchemaInValidColumnDescription = colDesc.Any(c => !c.IsValid());
                if (containSchemaInValidColumnDescription) {
                    colDesc = JsonConvert.DeserializeObject<List<StructuredColumnDescription_V51>>(clob).Select(s => s.MigrateToVerion60()).ToList();
                }
                // After migration every description must have a name; otherwise control falls
                // through to the final throw with 79014.
                var validColDesc = colDesc.All(c => c.IsValid());
                if (validColDesc) {
                    return colDesc.Select(c =>
                        new EntryColumn {
                            Name = c.ColumnName,
                            Type = c.DataType,
                            IsContainTimeZone = c.isContainTimeZone,
                            DataVizAIHint = c.dataVizAIHint,
                            ContainsNullValues = c.HasNullValues
                        }).ToArray();
                }
            } catch (Exception e) {
                // Any exception raised inside, JSON errors included, is logged and rewrapped as
                // 79014.
                this._logger.LogError(e, "Failed to deserialize columns information.");
                throw new AnalysisServiceException("Failed to deserialize columns information.", e) { ErrorCode = 79014 };
            }
            this._logger.LogError("Failed to deserialize columns information.");
            throw new AnalysisServiceException("Failed to deserialize columns information.") { ErrorCode = 79014 };
        }

        /// <summary>
        /// Gatekeeper for both Analyze overloads: an empty id gives 79002, a missing document or
        /// dataset record gives 79003, and an absent, expired or unreadable entry gives 79004.
        /// </summary>
        private async Task<EntryMeta> ValidateEntryMetaAsync(string datasetDocumentId) {
            if (string.IsNullOrEmpty(datasetDocumentId)) {
                throw new AnalysisServiceException("Argument datasetDocumentId is missing.") {
                    ErrorCode = 79002,
                };
            }
            // The pattern also rejects any ICOTEntryMeta that is not this class's EntryMeta.
            if (await this.GetEntryMeta(datasetDocumentId) is not EntryMeta entry) {
                var ex = new AnalysisServiceException("COT entry not found. DatasetId = " + datasetDocumentId + ".") {
                    ErrorCode = 79003,
                };
                ex.Data.Add("DatasetId", datasetDocumentId);
                throw ex;
            }
            if (!entry.CanRead) {
                var ex = new AnalysisServiceException("COT data is unavailable. CotKey = " + entry.CotKey + ".") {
                    ErrorCode = 79004,
                };
                ex.Data.Add("DatasetId", datasetDocumentId);
                throw ex;
            }
            return entry;
        }

        private async ValueTask<DatasetContextProperties> ParseContextPropertiesAsync(string datasetDocumentId, EntryMeta entry) {
            // This holds for true, false and a null flag. Context properties are read from the
            // dataset model even when it reports no filters.
            using (var exeSession = this.OpenExecuteSession()) {
                // Opens its own session, separate from the caller's, to read the dataset model.
                var datasetModel = await exeSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSetDocument>(datasetDocumentId);
                var (userProps, orgProps) = new ContextualFilterDetector().ParseContextualFilters(datasetModel);
                return new DatasetContextProperties { UserContextProperties = userProps, OrganizationContextProperties = orgProps };
            }
        }

        /// <summary>
        /// A user property P matches claims of type P, and an organization property P matches
        /// claims of type tenant$P, both compared case-insensitively; every matching claim adds one
        /// value read by GetClaimValue. For example, organization property Region with claims
        /// tenant$region and tenant$REGION yields two values.
        /// </summary>
        private static (string[], string[]) FillContextValues(DatasetContextProperties contextProperties, ClaimsPrincipal httpUser) {
            // ToArray runs the lambdas right away, so a property with no matching claim throws
            // 79015 or 79016 here; a null property array gives a null result.
            var userValues = contextProperties.UserContextProperties?.SelectMany(prop => {
                var values = httpUser.Claims.Where(c => c.Type.Equals(prop, StringComparison.OrdinalIgnoreCase)).Select(Utils.Utils.GetClaimValue);
                if (!values.Any()) {
                    throw CreateUserPropertyNotFoundException(prop);
                }
                return values;
            }).ToArray();
            var orgValues = contextProperties.OrganizationContextProperties?.SelectMany(prop => {
                var values = httpUser.Claims.Where(c => c.Type.Equals("tenant$" + prop, StringComparison.OrdinalIgnoreCase)).Select(Utils.Utils.GetClaimValue);
                if (!values.Any()) {
                    throw CreateOrganizationPropertyNotFoundException(prop);
                }
                return values;
            }).ToArray();
            return (userValues, orgValues);
        }

        /// <summary>
        /// Produces the SQL predicate that restricts the cached table to the current user's rows,
        /// or null when the dataset has no contextual filters.
        /// </summary>
        private String GetTableWhereClause(DataSetDocument datasetDocument, EntryMeta entry) {
            bool hasContextualFilters;
            // A null flag on the entry means unknown, so the dataset document is inspected
            // directly.
            if (!entry.HasContextualFilters.HasValue) {
                hasContextualFilters = new ContextualFilterDetector().HasContextualFilters(datasetDocument);
            } else {
                hasContextualFilters = entry.HasContextualFilters.Value;
            }

            String securityFilterWhereClause;
            if (hasContextualFilters) {
                try {
                    securityFilterWhereClause = new ContextualFilterSQLTranslator(datasetDocument, _loggerFactory, _httpUser).BuildFilterSQL();
                } catch (CotSQLGeneratorException e) when (e.ErrorCode == 30012) {
                    var ex = new AnalysisServiceException("Specified property not found on current user-context in this dataset model.") { ErrorCode = 79015 };
                    ex.Data.Add("Property", e.Data["Property"]);
                    throw ex;
                } catch (CotSQLGeneratorException e) when (e.ErrorCode == 30013) {
                    var ex = new AnalysisServiceException("Specified property not found on current organization-context in this dataset model.") { ErrorCode = 79016 };
                    ex.Data.Add("Property", e.Data["Property"]);
                    throw ex;
                } catch (CotSQLGeneratorException e) when (e.ErrorCode == 30014) {
                    var ex = new AnalysisServiceException("The context value of context parameter {parameterName} can not be converted to data type {datatype}.") { ErrorCode = 79017 };
                    ex.Data.Add("Parameter", e.Data["Parameter"]);
                    ex.Data.Add("DataType", e.Data["DataType"]);
                    throw ex;
                } catch (CotSQLGeneratorException e) when (e.ErrorCode == 30015) {
                    var ex = new AnalysisServiceException("The context parameter value is null or empty.") { ErrorCode = 79018 };
                    ex.Data.Add("Parameter", e.Data["Parameter"]);
                    ex.Data.Add("DataType", e.Data["DataType"]);
                    throw ex;
                }
            } else {
                securityFilterWhereClause = null;
            }
            return securityFilterWhereClause;
        }

        /// <summary>
        /// Null or empty Pivots counts as not pivot.
        /// </summary>
        private bool IsPivotTable(AggregationModel model) {
            return model.Pivots?.Any() == true;
        }

        /// <summary>
        /// Every session is opened as the current DbUser, so storage access follows that user's
        /// rights.
        /// </summary>
        private IExecuteSession OpenExecuteSession() {
            return this._sessionFactory.OpenExecuteSession(this._user);
        }
        private IStorageSession OpenStorageSession() {
            return this._sessionFactory.OpenSession(this._user);
        }

        /// <summary>
        /// Returned rather than thrown, so FillContextValues can throw it from inside its lambda;
        /// the code and Data key match the 30012 translation in GetTableWhereClause.
        /// </summary>
        internal static Exception CreateUserPropertyNotFoundException(string property) {
            var ex = new AnalysisServiceException("Specified property not found on current user-context in this dataset model.") { ErrorCode = 79015 };
            ex.Data.Add("Property", property);
            return ex;
        }

        /// <summary>
        /// Organization counterpart, with code 79016 and the same Property key as the 30013
        /// translation.
        /// </summary>
        internal static Exception CreateOrganizationPropertyNotFoundException(string property) {
            var ex = new AnalysisServiceException("Specified property not found on current organization-context in this dataset model.") { ErrorCode = 79016 };
            ex.Data.Add("Property", property);
            return ex;
        }
    }
}
