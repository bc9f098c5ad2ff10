/*
 * Answers dashboard aggregation queries against streaming datasets and also lists and describes
 * those datasets. Analyze sends each request down a cached or uncached path. Both paths split the
 * query into single-model pieces and load the dataset's analysis model once, on first need, as one
 * entity bound to a SQL select over the dataset's table. Each piece becomes a deferred task that
 * compiles WAX to SQL, turns named parameters into positional "?" markers and runs the SQL through
 * the database operation service. AnalysisResultProvider collects the tasks, waits for them and
 * merges the results; the cached path also reuses or stores results under per-piece keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avro;
using Grapecity.Enterprise.Server.Dataset.Analyzer.Shared;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Processor;
using GrapeCity.Enterprise.Analysis.Modeling.Query;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Storage.Extension;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server.Dataset.Analyzer.StreamDataset
{
  class StreamDatasetAnalyzer : IStreamDatasetAnalyzer
  {
    /// <summary>
    /// Holds what one compiled piece yields: SQL with named parameters, their values, and a Handler
    /// that wraps the reader returned after execution.
    /// </summary>
    class BuildResult
    {
      public string ModelId { get; set; }
      public string SQL { set; get; }
      public Func<IDataReader, IDataReader> Handler { get; set; }
      public IEnumerable<IQueryParameter> Parameters { get; set; }
      public IReadOnlyList<string> Entities { get; set; }
    }

    class StreamingDataset : IStreamingDataset
    {
      public string DatasetDocumentId { get; set; }
      public string DatasetDocumentTitle { get; set; }
      public IReadOnlyList<IStreamingDatasetColumn> Columns { get; set; }
      public DateTime LastUpdated { get; set; }
    }

    class StreamingDatasetColumn : IStreamingDatasetColumn
    {
      public string Name { get; set; }
      public StreamingDatasetColumnType Type { get; set; }
    }

    /// <summary>
    /// Passed on to every engine object created in BuildWithDAXEngine, so their logs go through the
    /// same factory.
    /// </summary>
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<StreamDatasetAnalyzer> _logger;
    private readonly DbUser _user;
    private readonly IStorageSessionFactory _sessionFactory;
    private readonly IStreamDatasetAnalysisResultCache _resultCache;
    private readonly IDatabaseOperationService _duckDbOperationService;

    /// <summary>
    /// The current HTTP user may be absent, in which case a null principal is passed on to DbUser.
    /// </summary>
    public StreamDatasetAnalyzer(IHttpContextAccessor httpContextAccessor,
      IStorageSessionFactory sessionFactory,
      ILoggerFactory loggerFactory,
      IConfiguration configuration,
      IStreamDatasetAnalysisResultCache resultCache,
      IDatabaseOperationService duckDbOperationService) : this(httpContextAccessor?.HttpContext?.User,
      sessionFactory, loggerFactory, configuration, resultCache, duckDbOperationService)
    {
    }

    /// <summary>
    /// Row cap shared by AnalysisResultProvider and JsonToDaxBuilder; it is 10000 unless
    /// configuration overrides it.
    /// </summary>
    private readonly long _maxQueryDataRows = 10000;
    internal StreamDatasetAnalyzer(ClaimsPrincipal user,
      IStorageSessionFactory sessionFactory,
      ILoggerFactory loggerFactory,
      IConfiguration configuration,
      IStreamDatasetAnalysisResultCache resultCache,
      IDatabaseOperationService duckDbOperationService)
    {
      _loggerFactory = loggerFactory;
      _logger = loggerFactory?.CreateLogger<StreamDatasetAnalyzer>() ?? NullLogger<StreamDatasetAnalyzer>.Instance;
      _user = new DbUser(user);
      _sessionFactory = sessionFactory;
      // An empty or missing setting keeps the 10000 default; a non-numeric value makes long.Parse
      // throw, so construction fails.
      var maxAggregatedDataPoints = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
      if (!string.IsNullOrEmpty(maxAggregatedDataPoints))
      {
        _maxQueryDataRows = long.Parse(maxAggregatedDataPoints);
      }

      _resultCache = resultCache;
      _duckDbOperationService = duckDbOperationService;
    }

    public long MaxQueryDataRows => _maxQueryDataRows;

    /// <summary>
    /// Reads the stored StreamingDatasetModel attachment to fill Columns, which
    /// ListStreamingDatasets leaves unset.
    /// </summary>
    public async Task<IStreamingDataset> GetStreamingDataset(string datasetId)
    {
      using IExecuteSession exeSession = OpenExecuteSession();
      var streamingDatasetEnv = await exeSession.FetchAsync<Storage.Document>(datasetId);
      var dataset = await exeSession.GetAttachmentContentAsync<Storage.Document, StreamingDatasetModel>(streamingDatasetEnv);
      // Each column type is mapped without regard to case, so "Number" and "number" both become
      // Number.
      var columns = dataset.Columns.Select(col => new StreamingDatasetColumn()
      {
        Name = col.Name,
        Type = ColumnTypeToIStreamingDatasetType(col.Type)
      }).ToList();
      var resultStremingDataset = new StreamingDataset()
      {
        DatasetDocumentId = streamingDatasetEnv.Id,
        DatasetDocumentTitle = streamingDatasetEnv.Value.Title,
        Columns = columns,
        LastUpdated = streamingDatasetEnv.Modified
      };
      return resultStremingDataset;
    }

    /// <summary>
    /// Only the id, title and modified time are projected, so the listed datasets carry no columns.
    /// </summary>
    async public Task<IReadOnlyList<IStreamingDataset>> ListStreamingDatasets()
    {
      IStorageSession _storageSession = OpenStorageSession();
      try
      {
        IQueryable<StreamingDataset> query =
          from d
          in _storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
          where d.Value.FileExt == "sdst" ||
                d.Value.FileExt == ".sdst"
          select new StreamingDataset()
          {
            DatasetDocumentId = d.Id,
            DatasetDocumentTitle = d.Value.Title,
            LastUpdated = d.Modified
          };
        var result = await _storageSession.AsAsync(query).ToListAsync();
        return result;
      }
      finally
      {
        // Disposed in finally so the session is released even when the query throws.
        _storageSession.Dispose();
      }
    }

    public async Task<IAnalysisResult> Analyze(string dashboardId, string datasetDocumentId,
      AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
      // Cache on or off is decided for the whole request; per-dataset expiry is checked later
      // inside ProcessCacheQuery.
      if (_resultCache.EnableCache)
        return await ProcessCacheQuery(dashboardId, datasetDocumentId, queryModel, extensiveConfigs);
      else
        return await ProcessNoCacheQuery(dashboardId, datasetDocumentId, queryModel, extensiveConfigs);
    }
    #region no cache
    /// <summary>
    /// Runs every piece fresh and caches nothing, so each piece gets a random key instead of a
    /// cache key.
    /// </summary>
    private async Task<IAnalysisResult> ProcessNoCacheQuery(string dashboardId, string datasetDocumentId,
  AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
      using IExecuteSession exeSession = OpenExecuteSession();
      var streamingDatasetEnv = await exeSession.GetAsync<Grapecity.Enterprise.Server.Storage.Document>(datasetDocumentId);
      // Split yields one AggregationModel per single model id; each is queued as its own task.
      var aggregationModels = queryModel.Split();
      var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
      IDataAnalysisModel fakeDataAnalysisModel = null;
      foreach (var aggregationModel in aggregationModels)
      {
        // The model is loaded once, on the first loop pass, and shared by every task in this
        // request.
        if (fakeDataAnalysisModel == null)
        {
          fakeDataAnalysisModel = await ToDuckDbFakeModelAsync(exeSession, streamingDatasetEnv);
        }

        (AggregationModel aggregationModelExt, Dictionary<string, object> extensiveConfigsExt) =
          AggregationModelExtraInfoBuilderFactory.Create(null, null)
            .AdjustAggregationModel(aggregationModel, extensiveConfigs);
        // Only a deferred function is created here; it runs when WaitAllTasks invokes it.
        var task = CreateAnalysisTask(fakeDataAnalysisModel, aggregationModelExt, extensiveConfigsExt);
        resultProvider.AddModelData(Guid.NewGuid().ToString(), aggregationModel.GetSingleModelId(), task, null,
          IsPivotTable(aggregationModel));
      }
      // Tasks must all finish before GetResult, because the result is merged from every piece.
      await resultProvider.WaitAllTasks();
      var analysisResult = resultProvider.GetResult();
      resultProvider.DebugLog(_logger, "StreamDataset");
      return analysisResult;
    }
    #endregion

    #region cache

    private async Task<IAnalysisResult> ProcessCacheQuery(string dashboardId, string datasetDocumentId,
  AggregationModel queryModel, IReadOnlyDictionary<string, object> extensiveConfigs = null)
    {
      using IExecuteSession exeSession = OpenExecuteSession();
      var streamingDatasetEnv = await exeSession.GetAsync<Grapecity.Enterprise.Server.Storage.Document>(datasetDocumentId);


      //是否启用缓存，获取数据集上面的缓存时间设置判断
      var userSettingExpiration = Utils.Utils.TryGetMetaValue(streamingDatasetEnv.Value.Meta, "DBD_QUERY_CACHE_EXP");
      // Parsed seconds; it stays 0 when the setting is absent or invalid.
      int expirationSeconds = 0;
      // Caching counts as set only for an integer of at least 10: "30" caches for 30 seconds,
      // while "5", "abc" or an empty value turn off both reading and writing the cache.
      bool expirationSettingMissing = !((!string.IsNullOrEmpty(userSettingExpiration)) &&
        int.TryParse(userSettingExpiration, out expirationSeconds) && expirationSeconds >= 10);

      var aggregationModels = queryModel.Split();
      var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
      IDataAnalysisModel fakeDataAnalysisModel = null;

      foreach (var aggregationModel in aggregationModels)
      {
        // The key covers the dataset id, the single-piece model and the configs, so different
        // pieces of one request are cached apart.
        var cacheKey = _resultCache.ComputeCacheKey(datasetDocumentId, aggregationModel, extensiveConfigs);
        if (!expirationSettingMissing &&
          _resultCache.TryGet(cacheKey, out IAnalysisResultData cachedResultData))
        {
          // A hit skips execution entirely, and a request served wholly from cache never loads the
          // dataset model.
          resultProvider.AddCachedData(cacheKey, aggregationModel.GetSingleModelId(), cachedResultData);
        }
        else
        {
          if (fakeDataAnalysisModel == null)
          {
            fakeDataAnalysisModel = await ToDuckDbFakeModelAsync(exeSession, streamingDatasetEnv);
          }

          (AggregationModel aggregationModelExt, Dictionary<string, object> extensiveConfigsExt) =
            AggregationModelExtraInfoBuilderFactory.Create(null, null)
              .AdjustAggregationModel(aggregationModel, extensiveConfigs);
          var task = CreateAnalysisTask(fakeDataAnalysisModel, aggregationModelExt, extensiveConfigsExt);
          // The callback is left null when caching is off, so successful results are not stored.
          Action<IAnalysisResultData, long> onSuccess = null;
          if (!expirationSettingMissing)
          {
            // Stores the result with the size the provider reports and the dataset's expiry; the
            // lambda captures this iteration's cacheKey.
            onSuccess = (data, size) => _resultCache.Set(cacheKey, data, size, TimeSpan.FromSeconds(expirationSeconds));
          }

          resultProvider.AddModelData(cacheKey, aggregationModel.GetSingleModelId(), task, onSuccess,
            IsPivotTable(aggregationModel));
        }
      }

      await resultProvider.WaitAllTasks();
      var analysisResult = resultProvider.GetResult();
      resultProvider.DebugLog(_logger, "StreamDataset");
      return analysisResult;
    }
    #endregion

    /// <summary>
    /// Returns a deferred task; building, SQL generation and execution all happen only when the
    /// provider invokes it.
    /// </summary>
    private Func<Task<(IDbConnection, IDataReader)>> CreateAnalysisTask(IDataAnalysisModel fakeDataAnalysisModel,
  AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
    {
      return async () =>
      {
        var buildResult = BuildWithDAXEngine(fakeDataAnalysisModel, aggregationModel, extensiveConfigs);
        var sql = buildResult.SQL;
        (string replacedCommandText, List<object> orderedParameters) =
          GetCommandTextAndOrderParameters(sql, buildResult.Parameters.ToList());
        _logger.LogTrace("SQL is: {0}", sql);
        IDataReader reader = await _duckDbOperationService.ExecuteQuerySqlAsync(replacedCommandText, orderedParameters);
        // The Handler from the compiled table wraps the raw reader before the provider reads it.
        reader = buildResult.Handler(reader);
        // No connection is handed back, only the reader.
        return (null, reader);
      };
    }

    /// <summary>
    /// A parameter name is @ followed by a letter or underscore, then at most 31 letters,
    /// underscores or digits.
    /// </summary>
    private static readonly Regex _parameterReg = new(@"@[\p{L}_][\p{L}_\d]{0,31}", RegexOptions.Compiled);


    private static (string, List<object>) GetCommandTextAndOrderParameters(string commandText,
      IEnumerable<IQueryParameter> sqlParameterNames)
    {
      List<object> orderedParameters = new List<object>();
      string actualCommandText = commandText;
      var paranames = ReadParameterSequence(commandText);
      foreach (var name in paranames)
      {
        orderedParameters.Add(sqlParameterNames.FirstOrDefault(item => "@" + item.Name == name).Value);
      }

      // Uses the same regex as ReadParameterSequence, so the number of "?" marks always equals the
      // number of values collected.
      actualCommandText =_parameterReg.Replace(commandText, match =>
      {
        return "?";
      });
      return (actualCommandText, orderedParameters);
    }

    private static List<string> ReadParameterSequence(string command)
    {
      var names = new List<string>();
      for (var match = _parameterReg.Match(command); match.Success; match = match.NextMatch())
      {
        names.Add(match.Value);
      }

      return names;
    }


    /// <summary>
    /// Builds a model with one entity, named after the document title, whose binding selects from
    /// the table named after the document id and whose attributes mirror the stored columns.
    /// </summary>
    private static async Task<IDataAnalysisModel> ToDuckDbFakeModelAsync(IStorageSession exeSession,
      Envelope<Storage.Document> docEnv)
    {
      var dataset = await exeSession.GetAttachmentContentAsync<Storage.Document, StreamingDatasetModel>(docEnv);
      // Only rows younger than the residence window are kept. With a current time of 1,000,000 and
      // ResidenceTime 60,000 the filter is insert_time > 940,000.
      var expirationTime = Utils.Utils.GetCurrentMillis() - dataset.ResidenceTime;
      IDataAnalysisModel fakeModel = ModelBuilderFactory.GetModelBuilder().UseEmbeddedDatasource(
          new StreamingDirectDatasource())
        .AddEntity(docEnv.Value.Title.TrimReservedKeywordsForWaxEngine(), (b) =>
        {
          b.SetBinding(
            @$"select * from 'table-{docEnv.Id}' where insert_time > {expirationTime}");

          foreach (var col in dataset.Columns)
          {
            // Attribute names are trimmed of reserved WAX words, but each binding uses the raw
            // DbColumnName so the SQL still hits the real column.
            b.AddAttribute(col.Name.TrimReservedKeywordsForWaxEngine(), a =>
            {
              a.SetBinding(col.DbColumnName).IsUnique(false).IsNullable(false).SetDataType(
                  (AttributeLogicalDataType)Enum.Parse(typeof(AttributeLogicalDataType),
                    ColumnTypeToAttributeLogicalDataType(col.Type)))
                .SetCLRDataType(ColumnTypeToClrType(col.Type));
            });
          }
        }).Build();
      return fakeModel;
    }

    /// <summary>
    /// Fixed placeholder values that satisfy IEmbeddedDataSource for the model builder.
    /// </summary>
    class StreamingDirectDatasource : IEmbeddedDataSource
    {
      public string Provider { get; set; } = "Json";
      public string DatabaseVersion { get; set; } = "";
      public string ConnectionString { get; set; } = "ConnectionString";
    }

    /// <summary>
    /// Compiles one split AggregationModel: WAX is built from the JSON query, compiled to a
    /// QueryTable, and then the executor turns that table into SQL.
    /// </summary>
    private BuildResult BuildWithDAXEngine(IDataAnalysisModel originaldataModel,
      AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensiveConfigs)
    {
      // Cloning keeps whatever the calculated-column preprocessing changes off the model that the
      // other tasks in the request share.
      var dataModel = DataAnalysisModelSerializer.DeepClone(originaldataModel);
      var pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);
      CalculatedColumnPreprocessor cac = new CalculatedColumnPreprocessor(null);
      cac.Process(dataModel, pathFinder, aggregationModel, extensiveConfigs);
      var analysisModelContext = new GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter.AnalysisModelContext(dataModel, pathFinder, _loggerFactory);
      var executeEngine = new QueryModelActuator(analysisModelContext, _loggerFactory);
      var jsonQueryEngine = new JsonToDaxBuilder(analysisModelContext, (int)_maxQueryDataRows, _loggerFactory);
      var daxEngine = new GcDaxEngine(analysisModelContext);
      var jsonBuild = new JsonQueryModelBuilder(analysisModelContext, _loggerFactory);
      (ExpressionItem filter, IParameterCollection parameters) =
        jsonBuild.ParseGolbalFilter(aggregationModel.Filters);
      // The global filter is applied to the executor before any table is built, so it reaches
      // every generated query.
      executeEngine.SetGlobalFilter(filter, parameters);
      var tabyles = jsonQueryEngine.Build(aggregationModel, extensiveConfigs);
      // Every table is built to SQL, then Single keeps the one whose ModelID matches this piece;
      // zero or several matches throw.
      BuildResult result = tabyles.Select(x =>
      {
        
        _logger.LogTrace(
          "Dashboard query WAX generated =====> \n {0}", x.ToDaxString());
        QueryTable table = daxEngine.Build(x.QueryStatement);
        if (x.TableType == TableType.RawTable)
        {
          // NOTE: 明细数据多查询一行数据。如果查询结果为Row + 1，则可以判断查询的数据明细数据超过Row数。减少解析的性能。
          table.Limit = _maxQueryDataRows + 1;
        }

        QueryResult queryResult = executeEngine.BuildQueryModel(table);
        _logger.LogTrace(
          "Dashboard query SQL generated from WAX =====> \n {0}",
          queryResult.Query);

        return new BuildResult()
        {
          ModelId = x.ModelID,
          SQL = queryResult.Query,
          Handler = x.Handler,
          Entities = queryResult.Entities?.ToList(),
          Parameters = queryResult.Parameters
        };
      }).Single(r => r.ModelId == aggregationModel.GetSingleModelId());
      return result;
    }

    /// <summary>
    /// Compares in lower case and falls back to Text for any unknown type; a null type throws.
    /// </summary>
    private static StreamingDatasetColumnType ColumnTypeToIStreamingDatasetType(string columnType)
    {
      switch (columnType.ToLower())
      {
        case "number":
          return StreamingDatasetColumnType.Number;
        case "datetime":
          return StreamingDatasetColumnType.DateTime;
        case "boolean":
          return StreamingDatasetColumnType.Boolean;
        case "date":
          return StreamingDatasetColumnType.Date;
        case "string":
          return StreamingDatasetColumnType.Text;
        default:
          return StreamingDatasetColumnType.Text;
      }
    }

    /// <summary>
    /// Same mapping as the streaming type, but it returns member names for Enum.Parse; unknown
    /// types fall back to Text.
    /// </summary>
    private static string ColumnTypeToAttributeLogicalDataType(string columnType)
    {
      switch (columnType.ToLower())
      {
        case "string":
          return nameof(AttributeLogicalDataType.Text);
        case "boolean":
          return nameof(AttributeLogicalDataType.Boolean);
        case "date":
          return nameof(AttributeLogicalDataType.Date);
        case "datetime":
          return nameof(AttributeLogicalDataType.DateTime);
        case "number":
          return nameof(AttributeLogicalDataType.Number);
        default:
          return nameof(AttributeLogicalDataType.Text);
      }
    }

    /// <summary>
    /// Unlike the other two mappers this compares the exact casing, so any spelling not listed maps
    /// to System.String; Date and DateTime both give System.DateTime.
    /// </summary>
    private static string ColumnTypeToClrType(string columnType)
    {
      switch (columnType)
      {
        case "String":
          return typeof(string).FullName;
        case "Boolean":
          return typeof(bool).FullName;
        case "Number":
          return typeof(double).FullName;
        case "Date":
          return typeof(DateTime).FullName;
        case "DateTime":
          return typeof(DateTime).FullName;
        default:
          return typeof(string).FullName;
      }
    }


    /// <summary>
    /// A null Pivots list counts as no pivot.
    /// </summary>
    private bool IsPivotTable(AggregationModel model) => model.Pivots?.Any() ?? false;

    private IExecuteSession OpenExecuteSession() => _sessionFactory.OpenExecuteSession(_user);

    private IStorageSession OpenStorageSession() => _sessionFactory.OpenSession(_user);
  }
}
