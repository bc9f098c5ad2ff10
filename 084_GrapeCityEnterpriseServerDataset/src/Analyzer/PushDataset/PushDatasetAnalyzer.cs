/*
 * Answers dashboard queries against push datasets, which are stored as documents whose attachment
 * lists the dataset's columns. Analyze splits a query model into single-model parts and builds one
 * in-memory analysis model from the dataset's columns. Each part goes through a JSON-to-DAX
 * builder and a DAX engine into SQL, which the database adapter executes. An
 * AnalysisResultProvider collects the deferred query work for all parts, awaits it together and
 * assembles the combined result. When the result cache is enabled, parts whose key is already
 * cached skip querying, and fresh results are stored under their key once they succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using Grapecity.Enterprise.Server.Dataset.Services;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Processor;
using GrapeCity.Enterprise.Analysis.Modeling.Query;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using static GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine.ExtensionHelper;
using static GrapeCity.Enterprise.Storage.Extension.StorageSessionExtensions10282021;


namespace Grapecity.Enterprise.Server.Dataset.Analyzer.PushDataset;

/// <summary>
/// Every storage access in this class goes through sessions opened for the single user captured at
/// construction, so one instance serves one caller.
/// </summary>
internal class PushDatasetAnalyzer : IPushDatasetAnalyzer
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<PushDatasetAnalyzer> _logger;
    /// <summary>
    /// Row cap for queries, 10000 unless configuration overrides it; it is passed to
    /// JsonToDaxBuilder as an int and also drives the raw-table limit.
    /// </summary>
    private readonly long _maxQueryDataRows = 10000;
    private readonly DbUser _user;
    private readonly IStorageSessionFactory _sessionFactory;
    private readonly IPushDatasetAnalysisResultCache _resultCache;
    private readonly IPushDatasetDatabaseAdapter _monetDbOperationService;

    /// <summary>
    /// Takes the user from the current HTTP context; with no context the null principal is handed
    /// on to DbUser as is.
    /// </summary>
    public PushDatasetAnalyzer(IHttpContextAccessor httpContextAccessor, IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory, IConfiguration configuration, IPushDatasetAnalysisResultCache resultCache, IPushDatasetDatabaseAdapter monetDbOperationService)
        : this(httpContextAccessor?.HttpContext?.User, sessionFactory, loggerFactory, configuration, resultCache, monetDbOperationService)
    {
    }

    internal PushDatasetAnalyzer(System.Security.Claims.ClaimsPrincipal user,
        IStorageSessionFactory sessionFactory,
        ILoggerFactory loggerFactory,
        IConfiguration configuration,
        IPushDatasetAnalysisResultCache resultCache,
        IPushDatasetDatabaseAdapter monetDbOperationService)
    {
        _loggerFactory = loggerFactory;
        // Falls back to the no-op logger if the factory returns null, so later LogTrace calls need
        // no null checks.
        _logger = loggerFactory.CreateLogger<PushDatasetAnalyzer>() ?? NullLogger<PushDatasetAnalyzer>.Instance;
        _user = new DbUser(user);
        _sessionFactory = sessionFactory;
        // A missing or empty setting keeps the default of 10000; a non-numeric value makes
        // long.Parse throw, so construction fails.
        var maxAggregatedDataPoints = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
        if (!string.IsNullOrEmpty(maxAggregatedDataPoints))
        {
            _maxQueryDataRows = long.Parse(maxAggregatedDataPoints);
        }

        _resultCache = resultCache;
        _monetDbOperationService = monetDbOperationService;
    }

    public long MaxQueryDataRows => _maxQueryDataRows;

    /// <summary>
    /// Loads the dataset document, then reads its attachment as a PushDatasetModel to get the
    /// column definitions; the title and modified time come from the document envelope.
    /// </summary>
    public async Task<IPushDataset> GetPushDataset(string datasetId)
    {
        using var exeSession = OpenExecuteSession();

        var pushDatasetEnv = await exeSession.FetchAsync<Document>(datasetId);
        var dataset = await exeSession.GetAttachmentContentAsync<Document, PushDatasetModel>(pushDatasetEnv);
        var columns = dataset.Columns.Select(col => new PushDatasetColumn
        {
            Name = col.Name,
            Type = ColumnTypeToIPushDatasetType(col.Type)
        }).ToList();
        var resultPushDataset = new PushDataset
        {
            DatasetDocumentId = pushDatasetEnv.Id,
            DatasetDocumentTitle = pushDatasetEnv.Value.Title,
            Columns = columns,
            LastUpdated = pushDatasetEnv.Modified
        };
        return resultPushDataset;
    }

    /// <summary>
    /// Accepts the extension with or without a leading dot. Only id, title and modified time are
    /// projected, so Columns stays null on listed items; use GetPushDataset for columns.
    /// </summary>
    public async Task<IReadOnlyList<IPushDataset>> ListPushDatasets()
    {
        using var storageSession = OpenStorageSession();
        var datasets = storageSession.Query<Document>()
            .Where(d => d.Value.FileExt == "pdst" || d.Value.FileExt == ".pdst")
            .Select(d => new PushDataset
            {
                DatasetDocumentId = d.Id,
                DatasetDocumentTitle = d.Value.Title,
                LastUpdated = d.Modified
            });

        var list = await storageSession.AsAsync(datasets).ToListAsync();
        return list;
    }

    /// <summary>
    /// The cache flag is read on every call, so the same instance can switch between the two paths.
    /// </summary>
    public async Task<IAnalysisResult> Analyze(string dashboardId, string datasetDocumentId, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
        return _resultCache.EnableCache
            ? await ProcessCacheQuery(dashboardId, datasetDocumentId, queryModel, extensiveConfigs)
            : await ProcessNoCacheQuery(dashboardId, datasetDocumentId, queryModel, extensiveConfigs);
    }

    private async Task<IAnalysisResult> ProcessCacheQuery(string dashboardId, string datasetDocumentId, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
        using var exeSession = OpenExecuteSession();

        var pushDatasetEnv = await exeSession.GetAsync<Document>(datasetDocumentId);
        // Each split part carries a single model id, which is what GetSingleModelId and the
        // Single() filter in BuildWithDAXEngine rely on.
        var aggregationModels = queryModel.Split();
        var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
        // Built lazily and at most once per call. If every part is a cache hit, no attachment is
        // read. The instance is shared across parts because BuildWithDAXEngine works on a deep
        // clone of it.
        IDataAnalysisModel fakeDataAnalysisModel = null;
        foreach (var aggregationModel in aggregationModels)
        {
            // The key is computed from the unadjusted part and configs, not from the adjusted ones
            // used to build SQL.
            var cacheKey = _resultCache.ComputeCacheKey(datasetDocumentId, aggregationModel, extensiveConfigs);
            if (_resultCache.TryGet(cacheKey, out var cachedResultData))
            {
                resultProvider.AddCachedData(cacheKey, aggregationModel.GetSingleModelId(), cachedResultData);
                continue;
            }

            fakeDataAnalysisModel ??= await ToMonetDbFakeModelAsync(pushDatasetEnv);

            // Only the adjusted model and configs reach SQL generation; the original part still
            // supplies the key, the model id and the pivot check.
            var (aggregationModelExt, extensiveConfigsExt) = AggregationModelExtraInfoBuilderFactory.Create().AdjustAggregationModel(aggregationModel, extensiveConfigs);
            var task = CreateAnalysisTask(datasetDocumentId, fakeDataAnalysisModel, aggregationModelExt, extensiveConfigsExt);

            // Runs only when the provider reports success, storing the data with its size so the
            // cache can account for it.
            Action<IAnalysisResultData, long> onSuccess = (data, size) => _resultCache.Set(cacheKey, data, size);
            resultProvider.AddModelData(
                cacheKey,
                aggregationModel.GetSingleModelId(),
                task,
                onSuccess,
                IsPivotTable(aggregationModel)
            );
        }

        // All queued work must finish before GetResult assembles the parts in one result.
        await resultProvider.WaitAllTasks();
        var analysisResult = resultProvider.GetResult();
        resultProvider.DebugLog(_logger, "PushDataset");
        return analysisResult;
    }

    private async Task<IAnalysisResult> ProcessNoCacheQuery(string dashboardId, string datasetDocumentId, AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
        using var exeSession = OpenExecuteSession();

        var pushDatasetEnv = await exeSession.GetAsync<Document>(datasetDocumentId);
        var aggregationModels = queryModel.Split();
        var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
        IDataAnalysisModel fakeDataAnalysisModel = null;
        foreach (var aggregationModel in aggregationModels)
        {
            fakeDataAnalysisModel ??= await ToMonetDbFakeModelAsync(pushDatasetEnv);

            var (aggregationModelExt, extensiveConfigsExt) = AggregationModelExtraInfoBuilderFactory.Create().AdjustAggregationModel(aggregationModel, extensiveConfigs);
            var task = CreateAnalysisTask(datasetDocumentId, fakeDataAnalysisModel, aggregationModelExt, extensiveConfigsExt);
            // A fresh GUID per part keeps provider keys distinct without computing cache keys. The
            // null callback means nothing is written to the cache.
            resultProvider.AddModelData(Guid.NewGuid().ToString(), aggregationModel.GetSingleModelId(), task, null, IsPivotTable(aggregationModel));
        }

        await resultProvider.WaitAllTasks();
        var analysisResult = resultProvider.GetResult();
        resultProvider.DebugLog(_logger, "PushDataset");
        return analysisResult;
    }

    /// <summary>
    /// Returns a deferred function, so SQL building and execution happen only when it is invoked,
    /// not when the part is queued. The open connection and reader are returned together, leaving
    /// their disposal to whoever consumes them.
    /// </summary>
    private Func<Task<(IDbConnection conn, IDataReader reader)>> CreateAnalysisTask(string pushDatasetId, IDataAnalysisModel fakeDataAnalysisModel, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
    {
        return async () =>
        {
            var buildResult = BuildWithDAXEngine(fakeDataAnalysisModel, aggregationModel, extensiveConfigs);
            _logger.LogTrace("SQL is: {0}", buildResult.SQL);
            var (conn, reader) = await _monetDbOperationService.ExecuteQuerySqlAsync(pushDatasetId, buildResult.SQL, ConvertToDbParameters(buildResult.Parameters));
            // The builder's handler may replace the reader, so the wrapped one is what the caller
            // reads.
            reader = buildResult.Handler.Invoke(reader);
            return (conn, reader);
        };
    }

    /// <summary>
    /// Opens its own session to read the column attachment. It then builds a one-entity model named
    /// after the document title (reserved keywords trimmed) whose attributes map the dataset's
    /// columns.
    /// </summary>
    private async Task<IDataAnalysisModel> ToMonetDbFakeModelAsync(Envelope<Document> docEnv)
    {
        using var exeSession = OpenExecuteSession();
        var dataset = await exeSession.GetAttachmentContentAsync<Document, PushDatasetModel>(docEnv);
        var fakeModel = ModelBuilderFactory.GetModelBuilder()
            .UseEmbeddedDatasource(new PushDatasetDatasource())
            .AddEntity(docEnv.Value.Title.TrimReservedKeywordsForWaxEngine(), b =>
            {
                // Binds the entity to a query over the whole table. The table name is derived from
                // the document id, so it does not depend on the title.
                b.SetBinding($"select * from {"cyravex_push_dataset"}.\"{PushDatasetSqlBuilder.BuildTableName(docEnv.Id)}\"", EntityBindingType.Query);
                foreach (var col in dataset.Columns)
                {
                    // Each attribute is bound to the stored column name rather than the display
                    // name. Every attribute is marked non-unique and non-nullable, and its logical
                    // and CLR types come from the two string mappings below.
                    b.AddAttribute(col.Name.TrimReservedKeywordsForWaxEngine(),
                        a => a.SetBinding(col.DbColumnName, AttributeBindingType.Column)
                            .IsUnique(false)
                            .IsNullable(false)
                            .SetDataType((AttributeLogicalDataType)Enum.Parse(typeof(AttributeLogicalDataType), ColumnTypeToAttributeLogicalDataType(col.Type)))
                            .SetCLRDataType(ColumnTypeToClrType(col.Type)));
                }
            })
            .Build();
        return fakeModel;
    }

    private BuildResult BuildWithDAXEngine(IDataAnalysisModel originaldataModel, AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
    {
        // Calculated-column preprocessing runs on this clone, so each part gets its own copy of
        // the model passed in.
        var dataModel = DataAnalysisModelSerializer.DeepClone(originaldataModel);
        var pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);

        var processor = new CalculatedColumnPreprocessor();
        processor.Process(dataModel, pathFinder, aggregationModel, extensiveConfigs);

        AnalysisModelContext analysisModelContext = new(dataModel, pathFinder, _loggerFactory);
        QueryModelActuator executeEngine = new(analysisModelContext, _loggerFactory);
        var jsonBuilder = new JsonToDaxBuilder(analysisModelContext, (int)_maxQueryDataRows, _loggerFactory);
        var daxEngine = new GcDaxEngine(analysisModelContext);

        var jsonParser = new JsonQueryModelBuilder(analysisModelContext, _loggerFactory);
        // The global filter is parsed from the part's filters and set on the engine before any
        // statement is turned into SQL.
        var (globalFilter, parameters) = jsonParser.ParseGolbalFilter(aggregationModel.Filters);
        executeEngine.SetGlobalFilter(globalFilter, parameters);
        // The builder may yield several statements; only the one for this part's model id is kept.
        // Single() throws if none or more than one match.
        var results = jsonBuilder.Build(aggregationModel, extensiveConfigs).Select(x =>
        {
            _logger.LogTrace("Dashboard query WAX generated =====> \n {0}", x.ToDaxString());
            var sqlcontext = daxEngine.Build(x.QueryStatement);
            if (x.TableType == TableType.RawTable)
            {
                // Raw tables ask for one row more than the cap, e.g. 10001 with the default 10000;
                // other table types get no limit here.
                sqlcontext.Limit = _maxQueryDataRows + 1;
            }
            var result = executeEngine.BuildQueryModel(sqlcontext);
            _logger.LogTrace("Dashboard query SQL generated from WAX =====> \n {0}", result.Query);
            return new BuildResult() { ModelId = x.ModelID, SQL = result.Query, Handler = x.Handler, Entities = result.Entities?.ToList(), Parameters = result.Parameters };
        }).Where(r => r.ModelId == aggregationModel.GetSingleModelId()).Single();

        return results;
    }

    /// <summary>
    /// Matching is case-insensitive through ToLower; "string" and any unknown type both map to
    /// Text. A null type string throws.
    /// </summary>
    private static PushDatasetColumnType ColumnTypeToIPushDatasetType(string columnType) => columnType.ToLower() switch
    {
        "number" => PushDatasetColumnType.Number,
        "datetime" => PushDatasetColumnType.DateTime,
        "boolean" => PushDatasetColumnType.Boolean,
        "date" => PushDatasetColumnType.Date,
        "string" => PushDatasetColumnType.Text,
        _ => PushDatasetColumnType.Text,
    };

    /// <summary>
    /// The returned names are passed to Enum.Parse on AttributeLogicalDataType, so each must match
    /// a member name exactly, or model building throws.
    /// </summary>
    private static string ColumnTypeToAttributeLogicalDataType(string columnType) => columnType.ToLower() switch
    {
        "string" => "Text",
        "number" => "Number",
        "boolean" => "Boolean",
        "date" => "Date",
        "datetime" => "DateTime",
        _ => "Text",
    };

    /// <summary>
    /// Both date kinds map to System.DateTime and numbers to System.Double; unknown types fall back
    /// to System.String like the other mappings.
    /// </summary>
    private static string ColumnTypeToClrType(string columnType) => columnType.ToLower() switch
    {
        "string" => "System.String",
        "boolean" => "System.Boolean",
        "number" => "System.Double",
        "date" => "System.DateTime",
        "datetime" => "System.DateTime",
        _ => "System.String",
    };

    /// <summary>
    /// Flattens query parameters into tuples for the database adapter, boxing each value to object.
    /// </summary>
    private static IEnumerable<(string Name, object Value, bool IsDate)> ConvertToDbParameters(IEnumerable<IQueryParameter> queryParameters) =>
        queryParameters.Select(q => (q.Name, (object)q.Value, q.IsDate));

    /// <summary>
    /// A null pivot list counts as no pivots.
    /// </summary>
    private static bool IsPivotTable(AggregationModel model) => model.Pivots?.Any() ?? false;

    /// <summary>
    /// Carries one statement's SQL, parameters and reader handler from BuildWithDAXEngine to the
    /// deferred query task.
    /// </summary>
    private class BuildResult
    {
        public string ModelId { get; set; }

        public string SQL { get; set; }

        public Func<IDataReader, IDataReader> Handler { get; set; }
        public IEnumerable<IQueryParameter> Parameters { get; set; }
        public IReadOnlyList<string> Entities { get; set; }
    }

    private class PushDataset : IPushDataset
    {
        public string DatasetDocumentId { get; set; }

        public string DatasetDocumentTitle { get; set; }

        public IReadOnlyList<IPushDatasetColumn> Columns { get; set; }

        public DateTime LastUpdated { get; set; }
    }

    private class PushDatasetColumn : IPushDatasetColumn
    {
        public string Name { get; set; }

        public PushDatasetColumnType Type { get; set; }
    }

    /// <summary>
    /// Embedded data source for the built model; its Provider string tells the model builder which
    /// SQL dialect the engines target.
    /// </summary>
    private class PushDatasetDatasource : IEmbeddedDataSource
    {
        public string Provider { get; set; } = "MonetDB";
        public string DatabaseVersion { get; set; } = "";
        public string ConnectionString { get; set; } = "ConnectionString";
    }

    /// <summary>
    /// Both session kinds are opened for the user captured at construction, and each caller
    /// disposes its session with using.
    /// </summary>
    private IExecuteSession OpenExecuteSession() => _sessionFactory.OpenExecuteSession(_user);
    private IStorageSession OpenStorageSession() => _sessionFactory.OpenSession(_user);
}
