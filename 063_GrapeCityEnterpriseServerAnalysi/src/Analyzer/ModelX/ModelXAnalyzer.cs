/*
 * Answers dashboard analysis requests against stored analysis models. It reads the model document
 * and picks one of three paths: an uncached run, a result cache scoped to a dashboard with an
 * expiry, or a cache keyed on the model's last refresh. Each split aggregation model not served
 * from a cache becomes a deferred task. The task patches the model, compiles the JSON query
 * through the DAX builder and engine into SQL with security filters, and runs it on a connection
 * from the data source bridge. Context values taken from the caller's claims feed both the cache
 * keys and the security filters. The class also lists model documents and builds model views,
 * attaching entity parameters for JSON-backed referenced sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using System.Web;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.Server.AnalysisModel.ExposedService;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Processor;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.Shared;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EntityParameter = GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.EntityParameter;
using JsonException = Newtonsoft.Json.JsonException;
using IEntity = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity;
using IAttribute = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IAttribute;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;
using FacadeModelType = GrapeCity.Enterprise.AnalysisService.Facade.ModelType;
using IEntityParameter = GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IEntityParameter;


namespace GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX;

/// <summary>
/// Holds per-request state. The caller's claims principal and auth token are fixed at construction,
/// so one instance serves a single user. Every session, context value and generated connection
/// string it produces is tied to that user.
/// </summary>
internal class ModelXAnalyzer : IModelXAnalyzer, IDataAnalyzer
{
    private readonly IStorageSessionFactory _sessionFactory;
    private readonly IDataSourceBridgeFactory _datasourceBridgeFactory;
    private readonly IDataSourceBridge _datasourceBridge;
    private readonly IContextValueProvider _contextValueProvider;
    private readonly ClaimsPrincipal _user;
    /// <summary>
    /// Result cache for direct-query models. Keys include the dashboard id and its modification
    /// ticks, and entries are written with a relative expiry read from the dashboard meta.
    /// </summary>
    private readonly IModelXAnalysisResultCache _directQueryResultCache;
    /// <summary>
    /// Result cache for cache-mode models. Keys include the model's refresh ticks, and entries are
    /// written here without an expiry argument.
    /// </summary>
    private readonly IModelCAnalysisResultCache _cacheModeResultCache;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<ModelXAnalyzer> _logger;
    private readonly IMonetDbClusterClient _monetDbClusterClient;
    /// <summary>
    /// Decompresses local-entity data. Its decompress method is handed to the calculated-column
    /// preprocessor, to the model context and to the data packet conversion.
    /// </summary>
    private readonly ILocalEntityCompressor _compressor;
    /// <summary>
    /// Raw Authorization header value. It is later embedded as the token in the connection string
    /// generated for referenced JSON sources.
    /// </summary>
    private readonly StringValues _authToken;

    /// <summary>
    /// Matches a placeholder such as @{department} in a connection string and captures department.
    /// The lazy group stops at the first closing brace. The lookbehind keeps @@{x} from matching,
    /// because the second @ is preceded by @ and the first is followed by @ rather than {.
    /// </summary>
    private static readonly Regex _userContextRegex = new Regex(@"(?<!@)@\{(.+?)\}", RegexOptions.Compiled);
    /// <summary>
    /// Works the same way with # for organization-context placeholders: #{region} captures region,
    /// while ##{region} is not matched.
    /// </summary>
    private static readonly Regex _orgContentRegex = new Regex(@"(?<!#)#\{(.+?)\}", RegexOptions.Compiled);
    /// <summary>
    /// Collects every placeholder name in source order and keeps duplicates. For
    /// Server=@{host};Db=#{tenantdb} the result is ([host], [tenantdb]).
    /// </summary>
    private static (List<string> UserContextProperties, List<string> OrgContentProperties) GrabContextProperties(string connectionString)
    {
        var userContextProperties = new List<string>();
        var orgContentProperties = new List<string>();

        for (var match = _userContextRegex.Match(connectionString); match.Success; match = match.NextMatch())
        {
            userContextProperties.Add(match.Groups[1].Value);
        }

        for (var match = _orgContentRegex.Match(connectionString); match.Success; match = match.NextMatch())
        {
            orgContentProperties.Add(match.Groups[1].Value);
        }

        return new ValueTuple<List<string>, List<string>>(userContextProperties, orgContentProperties);
    }

    /// <summary>
    /// Reads the property names that the model's security filters depend on, split by context type.
    /// A null model or a null filter list yields two empty arrays, and filters of any other context
    /// type are skipped.
    /// </summary>
    private static (string[] UserContextProperties, string[] OrgContentProperties) GrabModelFilterContextx(IModel? model)
    {
        if (model?.SecurityFilters is null)
        {
            return (Array.Empty<string>(), Array.Empty<string>());
        }

        var userContextProperties = new List<string>();
        var orgContextProperties = new List<string>();

        foreach (var f in model.SecurityFilters)
        {
            if (f.ContextType == SecurityFilterContextType.UserContext)
            {
                userContextProperties.Add(f.ContextPropertyName);
            }
            else if (f.ContextType == SecurityFilterContextType.OrgContext)
            {
                orgContextProperties.Add(f.ContextPropertyName);
            }
        }

        return (userContextProperties.ToArray(), orgContextProperties.ToArray());
    }

    /// <summary>
    /// Resolves each property name to the caller's claim values. A property with several matching
    /// claims contributes several values, so the output can be longer than the input. A null
    /// property list gives a null array for that side.
    /// </summary>
    private static (string[] UserContextValues, string[] OrgContentValues) FillContextValues(
        IEnumerable<string>? userContextProperties, IEnumerable<string>? orgContextProperties,
        ClaimsPrincipal user)
    {
        var userContextValues = userContextProperties?.SelectMany(prop =>
        {
            // User-context properties match the claim type directly and ignore case, so the
            // property userid matches a claim typed UserId.
            var v = user.Claims.Where(c => c.Type.Equals(prop, StringComparison.OrdinalIgnoreCase))
                .Select(GetClaimValue);
            if (!v.Any())
            {
                // ToArray forces the SelectMany lambdas, so this exception is raised inside this
                // method, for the first property with no matching claim.
                throw PropertyNotFoundOnUserContextError(prop);
            }

            return v;
        })
        .ToArray();

        var orgContextValues = orgContextProperties?.SelectMany(prop =>
        {
            // Organization-context properties are stored as claims prefixed with tenant$. The
            // property region is therefore looked up as claim type tenant$region, ignoring case.
            var v = user.Claims.Where(c => c.Type.Equals("tenant$" + prop, StringComparison.OrdinalIgnoreCase))
                .Select(GetClaimValue);
            if (!v.Any())
            {
                throw PropertyNotFoundOnOrgContextError(prop);
            }

            return v;
        })
        .ToArray();

        return (userContextValues!, orgContextValues!);
    }

    /// <summary>
    /// Returns the claim value, or an empty string when the claim or its value is null. Date-time
    /// claims, recognised by either the CLR type name or the XML Schema dateTime URI, have
    /// surrounding double quotes trimmed, so a quoted timestamp comes back bare.
    /// </summary>
    private static string GetClaimValue(Claim claim)
    {
        Func<Claim, string> convertClaimValue = c =>
        {
            if (string.Equals("System.DateTime", c.ValueType, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("http://www.w3.org/2001/XMLSchema#dateTime", c.ValueType,
                    StringComparison.OrdinalIgnoreCase))
            {
                return c.Value.Trim('"');
            }

            return c.Value;
        };

        return claim?.Value == null ? string.Empty : convertClaimValue(claim);
    }

    /// <summary>
    /// Storage sessions act as the current user, wrapped as DbUser, so storage calls run under the
    /// caller's identity. Every caller disposes the session through using.
    /// </summary>
    internal IStorageSession OpenStorageSession()
    {
        return _sessionFactory.OpenSession(new DbUser(_user));
    }

    /// <summary>
    /// Execute sessions are opened the same way and are used for document and attachment reads.
    /// Each caller in this class wraps them in using.
    /// </summary>
    internal IExecuteSession OpenExecuteSession()
    {
        return _sessionFactory.OpenExecuteSession(new DbUser(_user));
    }

    /// <summary>
    /// Row cap passed to the result providers and the JSON-to-DAX builder. It is replaced from the
    /// dashboards configuration when that setting is present.
    /// </summary>
    private readonly long _maxQueryDataRows = 10000;
    private readonly bool _useDAXEngineForAll = false;

    /// <summary>
    /// Request-scoped constructor. The user comes from the current HttpContext, which must exist or
    /// the null-forgiving access throws. The data source bridge and the context value provider are
    /// injected.
    /// </summary>
    public ModelXAnalyzer(IHttpContextAccessor httpContextAccessor,
        IStorageSessionFactory storageSessionFactory,
        ILoggerFactory loggerFactory,
        IMonetDbClusterClient monetDbClusterClient,
        ILocalEntityCompressor compressor,
        IDataSourceBridgeFactory datasourceBridgeFactory,
        IDataSourceBridge datasourceBridge,
        IContextValueProvider contextValueProvider,
        IModelXAnalysisResultCache directQueryResultCache,
        IModelCAnalysisResultCache cacheModeResultCache,
        IConfiguration configuration)
    {
        _loggerFactory = loggerFactory;
        _monetDbClusterClient = monetDbClusterClient;
        _compressor = compressor;
        _datasourceBridgeFactory = datasourceBridgeFactory;
        _directQueryResultCache = directQueryResultCache;
        _cacheModeResultCache = cacheModeResultCache;
        _sessionFactory = storageSessionFactory;
        _logger = loggerFactory.CreateLogger<ModelXAnalyzer>() ?? NullLogger<ModelXAnalyzer>.Instance;
        _datasourceBridge = datasourceBridge;
        _contextValueProvider = contextValueProvider;
        _user = httpContextAccessor.HttpContext!.User;
        // The Authorization header is stored as it is; when the header is absent the token field
        // keeps its default value.
        if (httpContextAccessor.HttpContext.Request.Headers.TryGetValue("Authorization", out var headerVal))
        {
            _authToken = headerVal;
        }

        // Int64.Parse throws on a non-numeric or out-of-range setting, which fails construction of
        // the analyzer.
        string maxAggregatedDataPoints = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
        if (!string.IsNullOrEmpty(maxAggregatedDataPoints))
        {
            _maxQueryDataRows = Int64.Parse(maxAggregatedDataPoints);
        }

        string useJsonToDaxFlag = configuration["OnlyUseJsonToDaxEngine:Enable"];
        _useDAXEngineForAll = !string.IsNullOrEmpty(useJsonToDaxFlag) && bool.TryParse(useJsonToDaxFlag, out var flag) && flag;
    }


    /// <summary>
    /// Constructor for use outside an HTTP request. The caller supplies the principal and token.
    /// The bridge and the context value provider are derived from that principal's claims instead
    /// of being injected.
    /// </summary>
    internal ModelXAnalyzer(ClaimsPrincipal user, string accessToken, IStorageSessionFactory sessionFactory,
        ILoggerFactory loggerFactory,
        IMonetDbClusterClient monetDbClusterClient,
        ILocalEntityCompressor compressor,
        IDataSourceBridgeFactory datasourceBridgeFactory,
        ContextValueProviderFactory contextValueProviderFactory,
        IModelXAnalysisResultCache directQueryResultCache,
        IModelCAnalysisResultCache cacheModeResultCache,
        IConfiguration configuration)
    {
        _loggerFactory = loggerFactory;
        _monetDbClusterClient = monetDbClusterClient;
        _compressor = compressor;
        _datasourceBridgeFactory = datasourceBridgeFactory;
        _directQueryResultCache = directQueryResultCache;
        _cacheModeResultCache = cacheModeResultCache;
        _sessionFactory = sessionFactory;
        _logger = loggerFactory.CreateLogger<ModelXAnalyzer>() ?? NullLogger<ModelXAnalyzer>.Instance;
        _datasourceBridge = datasourceBridgeFactory.GetBridge(user.Claims);
        _contextValueProvider = contextValueProviderFactory.CreateProvider(user.Claims);
        _user = user;
        _authToken = accessToken;

        string maxAggregatedDataPoints = configuration["dashboards:dashboardsConfiguration:maxAggregatedDataPoints"];
        if (!string.IsNullOrEmpty(maxAggregatedDataPoints))
        {
            _maxQueryDataRows = Int64.Parse(maxAggregatedDataPoints);
        }

        string useJsonToDaxFlag = configuration["OnlyUseJsonToDaxEngine:Enable"];
        _useDAXEngineForAll = !string.IsNullOrEmpty(useJsonToDaxFlag) && bool.TryParse(useJsonToDaxFlag, out var flag) && flag;
    }

    public long MaxQueryDataRows => _maxQueryDataRows;
    /// <summary>
    /// Builds a model view from the stored model. For an embedded-mode model whose single data
    /// source is a referenced JSON source, entity parameters from the bridge are attached. Storage
    /// and JSON deserialization failures are turned into ModelXAnalyzerException with distinct
    /// error codes.
    /// </summary>
    public async Task<IModelView> GetModelContent(string dataModelDocumentId)
    {
        try
        {
            // The execute session lives for the whole method, so the referenced datasource read
            // below reuses it.
            using var executeSession = OpenExecuteSession();
            var dataModel =
                await executeSession.GetAttachmentContentAsync<Document, IDataAnalysisModel>(dataModelDocumentId);
            Dictionary<string, List<ModelViewBuilder.UsedEntityParameter>> entityParamList =
                new Dictionary<string, List<ModelViewBuilder.UsedEntityParameter>>();
            if (dataModel.Type == ModelType.EmbeddedMode)
            {
                // Single throws unless the model has exactly one data source. A null result from
                // Read sends the code down the referenced-datasource branch.
                var embeddedDataSource = dataModel.DataSources.Single().Read<IEmbeddedDataSource>();
                if (embeddedDataSource == null)
                {
                    var refDatasource = dataModel.DataSources.Single().Read<IReferencedDatasource>();
                    DataSourceDocument? datasource = null;
                    try
                    {
                        // Failures reading the referenced datasource get their own codes, 78021
                        // and 78022. These differ from the codes for failures reading the model
                        // itself.
                        datasource =
                            await executeSession.GetAttachmentContentAsync<Document, DataSourceDocument>(refDatasource
                                .DocumentId);
                    }
                    catch (EntityNotFoundException)
                    {
                        throw new ModelXAnalyzerException("Referenced datasource not found.")
                            { ErrorCode = 78021 };
                    }
                    catch (NoEntityPermissionException)
                    {
                        throw new ModelXAnalyzerException("Access denied on referenced datasource.")
                            { ErrorCode = 78022 };
                    }

                    // Only the Json provider, matched ignoring case, carries entity parameters.
                    // Every other provider leaves the parameter map empty.
                    if (datasource!.Provider.Equals("Json", StringComparison.OrdinalIgnoreCase))
                    {
                        var parameters =
                            _datasourceBridge.GetEntityParameters(datasource.Provider!, datasource.ConnectionString!);
                        entityParamList = ConvertEntityParameters(parameters);
                    }
                }
            }

            // The map stays empty for cache-mode models, embedded sources and non-JSON referenced
            // sources.
            var modelView =
                GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.ModelViewBuilder.CreateModelView(
                    dataModel!, entityParamList);
            return modelView;
        }
        catch (ModelXAnalyzerException)
        {
            // Errors already mapped inside the try, such as 78021 and 78022, are rethrown as they
            // are.
            throw;
        }
        catch (EntityNotFoundException)
        {
            throw new ModelXAnalyzerException("Model not found.")
                { ErrorCode = 78001 };
        }
        catch (NoEntityPermissionException)
        {
            throw new ModelXAnalyzerException("Access denied.")
                { ErrorCode = 78002 };
        }
        catch (JsonException jsonEx)
        {
            throw new ModelXAnalyzerException("Failed to read model data from document.",
                jsonEx)
                { ErrorCode = 78003 };
        }
    }

    /// <summary>
    /// Plain data holder returned by ListModels, with one instance per model document.
    /// </summary>
    private sealed class ModelMeta : IModelMeta
    {
        public string DocumentId { get; set; }
        public string DocumentTitle { get; set; }
        public DateTime LastUpdated { get; set; }
        public FacadeModelType ModelType { get; set; }
    }

    /// <summary>
    /// Lists model documents through a session opened for the current user. The ANALYSIS_MODEL_TYPE
    /// meta value CacheMode maps to CacheMode. Any other value, including a missing one, maps to
    /// DirectQuery.
    /// </summary>
    public async Task<IReadOnlyList<IModelMeta>> ListModels()
    {
        using var session = OpenStorageSession();

        // The document-type filter and the projection run through the storage query. Meta parsing
        // and the mapping to ModelMeta run in memory after the list is fetched.
        var query = session.Query<Document>().Where(d => d.Value.DocumentType == DocumentType.Model);

        // extract
        var modelList = (await session.AsAsync(query.Select(d => new
        {
            DocumentId = d.Id,
            DocumentTitle = d.Value.Title,
            LastUpdated = d.Modified,
            d.Value.Meta,
            RefHasBeenRemoved = false
        }))
            .ToListAsync())
            .Where(d => (Utils.GetMetaValue(d.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode" || !d.RefHasBeenRemoved))
            // transform
            .Select(d => (IModelMeta)new ModelMeta
            {
                DocumentId = d.DocumentId,
                DocumentTitle = d.DocumentTitle,
                LastUpdated = d.LastUpdated,
                ModelType = Utils.GetMetaValue(d.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode"
                    ? FacadeModelType.CacheMode
                    : FacadeModelType.DirectQuery
            }).ToList();


        return modelList!;
    }

    /// <summary>
    /// Routes one analysis request. A draft dashboard id is detected first and replaced by its
    /// underlying id. An embedded-mode model with no dashboard runs uncached. An embedded-mode
    /// model with a dashboard uses the direct-query cache only when the dashboard meta gives a
    /// positive expiry for this model. A cache-mode model goes to the refresh-keyed cache. Any
    /// other model type throws InvalidOperationException.
    /// </summary>
    public async Task<IAnalysisResult> Analyze(string dashboardId, string modelDocumentId,
        AggregationModel queryModel, IReadOnlyDictionary<string, object>? extensiveConfigs = null)
    {
        //Check whether the request is for draft in edit mode.
        var isDraft = !string.IsNullOrEmpty(dashboardId) && DocumentDraft.IsDraft(dashboardId, out dashboardId);
        using var executeSession = OpenExecuteSession();
        // The model envelope is read for its meta and modification time, which feed the cache-mode
        // key. ReadModelContent then opens its own session to read the attachment.
        var modelDocEnv = await executeSession.GetAsync<Document>(modelDocumentId);
        var modelContent = ReadModelContent(modelDocumentId);
        if (modelContent.Type != ModelType.EmbeddedMode &&
            modelContent.Type != ModelType.CacheMode)
        {
            throw new InvalidOperationException("Unknown AnalyticModel model type.");
        }

        //1.直连模式，且没有关联的Dashboard文档
        if ((modelContent.Type == ModelType.EmbeddedMode) && string.IsNullOrEmpty(dashboardId))
        {
            return await ProcessNoCacheQuery(modelDocumentId, queryModel, extensiveConfigs, modelContent);
        }

        //2.直连模式   
        if (modelContent.Type == ModelType.EmbeddedMode)
        {
            (string Id, DateTime Modified, string? Meta) dashboardEnvInfo;
            if (!isDraft)
            {
                // Drafts and published dashboards are read through different document types. Only
                // the id, modification time and meta are kept for the cache key and the expiry
                // lookup.
                var env = await executeSession.GetAsync<Document>(dashboardId);
                dashboardEnvInfo = (env.Id, env.Modified, env.Value.Meta);
            }
            else
            {
                var env = await executeSession.GetAsync<DocumentDraft>(dashboardId);
                dashboardEnvInfo = (env.Id, env.Modified, env.Value.Meta);
            }

            // Zero seconds disables caching for this dashboard and model pair. That covers a
            // missing entry, a disabled entry and unreadable meta.
            var relativeExpirationSeconds = GetRelativeExpirationFromMeta(dashboardEnvInfo.Meta!, modelDocumentId);
            var cacheEnabled = relativeExpirationSeconds > 0;
            if (!cacheEnabled)
            {
                return await ProcessNoCacheQuery(modelDocumentId, queryModel, extensiveConfigs, modelContent);
            }

            // The dashboard id and its modification ticks go into the cache key. An edit to the
            // dashboard therefore leads to new keys rather than reuse of older entries.
            return await ProcessDirectQuery(modelDocumentId, queryModel, relativeExpirationSeconds, extensiveConfigs,
                dashboardEnvInfo, modelContent);
        }

        //3.缓存模式
        if (modelContent.Type == ModelType.CacheMode)
        {
            return await ProcessCacheModeQuery(modelDocumentId, queryModel, extensiveConfigs, modelDocEnv,
                modelContent);
        }

        throw new InvalidOperationException($"Unsupported AnalyticModel type {modelContent.Type}");
    }

    /// <summary>
    /// Cache-mode path. Context values come only from the model's security filters, because data
    /// source placeholders are ignored here. Each split model's key combines the model id, the
    /// refresh ticks, the split model itself, the configs and those context values.
    /// </summary>
    private async Task<IAnalysisResult> ProcessCacheModeQuery(string modelDocumentId, AggregationModel queryModel,
        IReadOnlyDictionary<string, object>? extensiveConfigs, Envelope<Document> modelDocEnv,
        IDataAnalysisModel modelContent)
    {
        // rebuild aggregation model groups.
        var aggregationModels = queryModel.Split().ToList();

        (string[] userContextValues, string[] orgContextValues) =
            ComputeContextValues(modelContent, ignoreDataSourceContext: true);

        var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
        // send all the models of group
        foreach (var aggregationModel in aggregationModels)
        {
            // The refresh stamp from the meta is parsed as ticks. When it is missing or not an
            // integer, the document's modification ticks are used instead. Either a recorded
            // refresh or a change to the modification time therefore produces a different key.
            var lastModified = Utils.GetMetaValue(modelDocEnv.Value.Meta, "ANALYSIS_MODEL_LAST_REFRESH");
            long? ticks = null;

            if (!string.IsNullOrEmpty(lastModified))
            {
                if (Int64.TryParse(lastModified, out var value))
                {
                    ticks = value;
                }
            }

            var cacheModelResultCacheKey = _cacheModeResultCache.ComputeCacheKey(modelDocumentId,
                ticks ?? modelDocEnv.Modified.Ticks,
                aggregationModel,
                extensiveConfigs,
                userContextValues, orgContextValues);

            // A cache hit is added as finished data. A miss adds a deferred task and a callback
            // that stores the result, with its size, once the task succeeds.
            if (_cacheModeResultCache.TryGet(cacheModelResultCacheKey, out var cacheModeAnalysisResult))
            {
                resultProvider.AddCachedData(cacheModelResultCacheKey, aggregationModel.GetSingleModelId(),
                    cacheModeAnalysisResult!);
            }
            else
            {
                // CreateAnalysisTask returns a function, so no database work happens until the
                // result provider invokes it.
                var task = CreateAnalysisTask(modelDocumentId, modelContent, aggregationModel,
                    extensiveConfigs);
                void OnSuccess(IAnalysisResultData data, long size) =>
                    _cacheModeResultCache.Set(cacheModelResultCacheKey, data, size);

                resultProvider.AddModelData(cacheModelResultCacheKey, aggregationModel.GetSingleModelId(),
                    task,
                    OnSuccess, IsPivotTable(aggregationModel));
            }
        }

        // All deferred tasks are awaited here, before the combined result is read and the timing
        // is logged.
        await resultProvider.WaitAllTasks();
        var analysisResult = resultProvider.GetResult();
        resultProvider.DebugLog(_logger, "AnalyticModel (CacheMode)");
        return analysisResult;
    }

    /// <summary>
    /// Direct-query path with caching. Context values include placeholders found in data source
    /// connection strings as well as security-filter properties. Users whose claim values differ
    /// therefore get separate cache entries.
    /// </summary>
    private async Task<IAnalysisResult> ProcessDirectQuery(string modelDocumentId, AggregationModel queryModel,
        int relativeExpirationSeconds,
        IReadOnlyDictionary<string, object>? extensiveConfigs,
        (string Id, DateTime Modified, string Meta) dashboardDocEnvInfo,
        IDataAnalysisModel modelContent)
    {
        var aggregationModels = queryModel.Split();
        (string[] userContextValues, string[] orgContextValues) = ComputeContextValues(modelContent);

        var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
        foreach (var aggregationModel in aggregationModels)
        {
            var directQueryResultCacheKey = _directQueryResultCache.ComputeCacheKey(
                dashboardDocEnvInfo.Id,
                dashboardDocEnvInfo.Modified.Ticks,
                modelDocumentId,
                aggregationModel!,
                extensiveConfigs,
                userContextValues, orgContextValues);

            if (_directQueryResultCache.TryGet(directQueryResultCacheKey, out var cachedDirectQueryAnalysisResult))
            {
                resultProvider.AddCachedData(directQueryResultCacheKey, aggregationModel.GetSingleModelId(),
                    cachedDirectQueryAnalysisResult!);
            }
            else
            {
                var task = CreateAnalysisTask(modelDocumentId,
                    modelContent,
                    aggregationModel,
                    extensiveConfigs);
                // Stored entries expire relativeExpirationSeconds after they are written. A
                // dashboard setting of 5 minutes gives 300 seconds.
                void OnSuccess(IAnalysisResultData data, long size) =>
                    _directQueryResultCache.Set(directQueryResultCacheKey, data, size,
                        TimeSpan.FromSeconds(relativeExpirationSeconds));

                resultProvider.AddModelData(directQueryResultCacheKey, aggregationModel.GetSingleModelId(),
                    task,
                    OnSuccess, IsPivotTable(aggregationModel));
            }
        }

        await resultProvider.WaitAllTasks();
        var analysisResult = resultProvider.GetResult();
        resultProvider.DebugLog(_logger, "AnalyticModel (DirectQuery)");
        return analysisResult;
    }

    /// <summary>
    /// Uncached path. Every split model gets a task keyed by a fresh GUID, so keys from this path
    /// never repeat, and no success callback is passed, so nothing is stored.
    /// </summary>
    private async Task<IAnalysisResult> ProcessNoCacheQuery(string modelDocumentId, AggregationModel queryModel,
        IReadOnlyDictionary<string, object>? extensiveConfigs, IDataAnalysisModel modelContent)
    {
        // ComputeContextValues still runs, so a missing required claim throws 79015 or 79016
        // before any task is created.
        var aggregationModels = queryModel.Split();
        (string[] userContextValues, string[] orgContextValues) = ComputeContextValues(modelContent);

        var resultProvider = new AnalysisResultProvider(_maxQueryDataRows);
        foreach (var aggregationModel in aggregationModels)
        {
            var task = CreateAnalysisTask(modelDocumentId,
                modelContent,
                aggregationModel,
                extensiveConfigs);
            resultProvider.AddModelData(Guid.NewGuid().ToString(), aggregationModel.GetSingleModelId(),
                task,
                null, IsPivotTable(aggregationModel));
        }

        await resultProvider.WaitAllTasks();
        var analysisResult = resultProvider.GetResult();
        // The log label is chosen from the model type.
        resultProvider.DebugLog(_logger, modelContent.Type == ModelType.EmbeddedMode ? "AnalyticModel (DirectQuery)" : "AnalyticModel (CacheMode)");
        return analysisResult;
    }

    /// <summary>
    /// Wraps one split aggregation model into a deferred function that returns an open connection
    /// together with its reader; the consumer owns and must dispose both. Inside, the model is
    /// patched, compiled to SQL, rewritten for a referenced JSON source when needed, and executed
    /// with any pre-SQL for local entities.
    /// </summary>
    private Func<Task<(IDbConnection, IDataReader)>> CreateAnalysisTask(string dataModelDocumentId,
        IDataAnalysisModel originDataModel,
        AggregationModel queryModel,
        IReadOnlyDictionary<string, object>? extensiveConfigs)
    {
        return async () =>
        {
            (IReadOnlyList<ILocalEntity>, IReadOnlyList<ILocalDataPacket>) GetLocalEntities(
                IDataAnalysisModel model, IReadOnlyList<BuildResult> buildResults)
            {
                // Local entities are those bound as LocalCache whose names appear in any build
                // result's entity list. Their data packets are decompressed so the syntax provider
                // can emit setup SQL for them.
                var names = buildResults.SelectMany(r => r.Entities).Select(s => s).Distinct();
                var localEntities = model.Model.Entities.Where(e =>
                        (e.BindingType == EntityBindingType.LocalCache && names.Contains(e.Name)))
                    .Select(e => e.ConvertToLocalEntity()).ToList();
                // Packets are matched to the selected local entities by entity id, so packets of
                // unused entities are skipped.
                var localDataPackets = model.DataPackets
                    .Where(d => localEntities.Select(l => l.Id).Contains(d.EntityId))
                    .Select(d => d.ConvertToLocalDataPacket(_compressor.DecompressLocalEntityData))
                    .ToList();
                return (localEntities, localDataPackets);
            }

            var dataModel = originDataModel;
            string? refDatasourceId;
            IDataAnalysisModel patchedModel;
            (refDatasourceId, patchedModel) = await PatchModelContentAsync(dataModelDocumentId, dataModel);
            // From here on the patched model is used. In cache mode it points at cluster tables;
            // in embedded mode referenced sources are resolved into embedded ones. refDatasourceId
            // is non-null only when an embedded model's single source is referenced.
            dataModel = patchedModel;

            //预计算
            var results = BuildWithDAXEngine(dataModel, queryModel, extensiveConfigs);
            // After patching, the model has one embedded source, which Single and Read require. In
            // the referenced JSON case the SQL is rebuilt and a generated connection string
            // replaces the source's own; in every other case the source's connection string is
            // used.
            var underlyingDataSource = dataModel.DataSources.Single().Read<IEmbeddedDataSource>();
            string? connectionString = underlyingDataSource.ConnectionString;

            //当是MemoryDB时候，重新构建连接字符串；增加传递QueryEntity和EntityParameter信息
            if (refDatasourceId is not null &&
                underlyingDataSource.Provider.Equals("Json", StringComparison.OrdinalIgnoreCase))
            {
                (results, connectionString) =
                    PostBuildForJson(dataModel, queryModel, results, extensiveConfigs, refDatasourceId);
            }

            //构建result
            var result = results.Single(r => r.ModelId == queryModel.GetSingleModelId());

            // Exactly one build result must carry this split model's id, or Single throws.
            var (localEntities, localDataPackets) = GetLocalEntities(dataModel, results);
            var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(underlyingDataSource.Provider);
            // A provider without a local-entity generator yields null pre-SQL, and then nothing
            // runs before the main query.
            string? preSQL =
                syntaxProvider.LocalEntityGenerator?.PretreatmentSql(localEntities,
                    localDataPackets);
            // Cache-mode readers are wrapped in ReaderConverter inside ExecuteDbCommandAsync.
            var (connection, reader) = await ExecuteDbCommandAsync(underlyingDataSource, connectionString!, result.SQL,
                result.Parameters, dataModel.Type == ModelType.CacheMode, preSQL);
            // A handler supplied by the builder may replace the reader; without one the raw reader
            // is returned with the connection.
            return (connection, result.Handler?.Invoke(reader) ?? reader);
        };
    }

    /// <summary>
    /// Rewrites entity bindings for a referenced JSON source. Each entity used by the first build
    /// gets a Base64 table name, taken from its name, or from binding:params when the query
    /// supplies user parameters for it. The same binding queried with different values therefore
    /// gets distinct names. The model is then rebuilt, compiled again and paired with a generated
    /// connection string.
    /// </summary>
    private (List<BuildResult>, string?) PostBuildForJson(IDataAnalysisModel dataModel, AggregationModel queryModel,
        List<BuildResult> buildResults, IReadOnlyDictionary<string, object>? extensiveConfigs, string refDatasourceId)
    {
        List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.QueryEntity> queryEntities =
            new List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.QueryEntity>();
        Dictionary<string, List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.EntityParameter>>
            entityParamDic =
                new Dictionary<string,
                    List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.EntityParameter>>();

        HashSet<string> resultEntities = new HashSet<string>(buildResults.SelectMany(r => r.Entities));
        Dictionary<string, string> entityDic = new Dictionary<string, string>();
        var usedEntities = dataModel.Model.Entities.Where(e => resultEntities.Contains(e.Name));
        foreach (var entity in usedEntities)
        {
            string entityBinding = entity.Binding;
            // Without parameters the table name is the Base64 of the UTF-8 entity name; a null
            // name is encoded as an empty string.
            var entityNameByte = Encoding.UTF8.GetBytes(entity.Name ?? "");
            var entityName = Convert.ToBase64String(entityNameByte);
            // Parameters belong to the entity whose Id equals their EntityId. The Where is
            // deferred and is enumerated several times below.
            var queryParameters = queryModel.UserParameters?
                .Where(p => p.EntityId == entity.Id);
            if (queryParameters is not null && queryParameters.Count() > 0)
            {
                // The list passed on to the service uses DataSourceParameter_ prefixed names,
                // while the encoded table name uses the unprefixed names.
                List<EntityParameter> entityParams = queryParameters.Select(p => new EntityParameter()
                {
                    ParameterName = "DataSourceParameter_" + p.ParameterName,
                    ParameterValue = p.LiteralValue,
                    ValueType = p.ValueType
                }).ToList();
                // For binding orders with parameters region=East and tier=2, the encoded text is
                // orders:region=East;tier=2. The order follows UserParameters.
                List<string> parameterlist = queryParameters.Select(p => p.ParameterName + "=" + p.LiteralValue)
                    .ToList();
                var parameterStr = String.Join(';', parameterlist);
                var DBb64Parameter = Encoding.UTF8.GetBytes(entityBinding + ":" + parameterStr);
                entityName = Convert.ToBase64String(DBb64Parameter);
                // Only the first parameter list registered for an encoded name is kept. The same
                // binding with the same values produces the same name and is not added twice.
                if (!entityParamDic.ContainsKey(entityName))
                {
                    entityParamDic.Add(entityName,
                        entityParams.ToList());
                }
            }

            // Keyed by the binding followed by the name. Dictionary.Add throws ArgumentException
            // if two used entities share that concatenation.
            entityDic.Add(entityBinding + entity.Name, entityName);
            // An entry is added once for each distinct pair of original binding and encoded name.
            if (!queryEntities.Select(q => q.OriginalName + q.DbName).Contains(entityBinding + entityName))
            {
                queryEntities.Add(new GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel
                    .QueryEntity()
                {
                    OriginalName = entityBinding,
                    DbName = entityName
                });
            }
        }

        // The second compile runs on the renamed bindings, so the new SQL refers to the encoded
        // names listed in queryEntities.
        var patchedDataModel = SetUsedEntityBinding(dataModel, entityDic);
        buildResults = BuildWithDAXEngine(patchedDataModel, queryModel, extensiveConfigs);
        string? modifiedConnectionString = GenerateMemorydbConnectionString(refDatasourceId, buildResults, queryEntities, entityParamDic, extensiveConfigs);
        return (buildResults, modifiedConnectionString);
    }

    /// <summary>
    /// Compiles a query model into one BuildResult per model id. The input model is deep-cloned
    /// first, so the calculated-column preprocessor changes only the clone. The aggregation model
    /// and configs adjusted by the extra-info builder are used throughout.
    /// </summary>
    private List<BuildResult> BuildWithDAXEngine(IDataAnalysisModel originaldataModel, AggregationModel originalQueryModel,
        IReadOnlyDictionary<string, object>? originalExtensiveConfigs)
    {
        var (queryModel, extensiveConfigs) = AggregationModelExtraInfoBuilderFactory.Create()
            .AdjustAggregationModel(originalQueryModel, originalExtensiveConfigs);

        IDataAnalysisModel dataModel = DataAnalysisModelSerializer.DeepClone(originaldataModel);
        // The path finder is built from the clone, so preprocessing and query building share one
        // view of entities and relations.
        IPathFinder pathFinder = ModelHelper.CreatePathFinder(dataModel.Model);

        //先处理计算列中包含的预聚合字段和计算列引用关系
        var preprocessor = new CalculatedColumnPreprocessor(_compressor.DecompressLocalEntityData);
        preprocessor.Process(dataModel, pathFinder, queryModel, extensiveConfigs);

        var modelContext = new AnalysisModelContext(_compressor.DecompressLocalEntityData, dataModel, pathFinder,  _loggerFactory);
        var filterBuilder = new SecurityFilterBuilder(modelContext);
        // Security filters are resolved with the caller's context values. Their keys are table
        // names, passed to the DAX builder through the extension dictionary.
        var filters = filterBuilder.Build(dataModel.Model.SecurityFilters, _contextValueProvider);

        var executeEngine = new QueryModelActuator(modelContext, _loggerFactory);
        var jsonToDaxBuilder = new JsonToDaxBuilder(modelContext, (int)_maxQueryDataRows, _loggerFactory);
        var daxEngine = new GcDaxEngine(modelContext);
        var jsonQueryModelBuilder = new JsonQueryModelBuilder(modelContext, _loggerFactory);
        // The global filter is parsed once and set on the actuator before any query is built, so
        // it applies to every split model.
        var (globalFilter, globalFilterParameters) = jsonQueryModelBuilder.ParseGolbalFilter(queryModel.Filters);
        executeEngine.SetGlobalFilter(globalFilter, globalFilterParameters);
        // ToList runs the Select eagerly, so every query is generated before this method returns.
        // The security filter and the builder's parameters are set again before each query model
        // is built.
        var results = jsonToDaxBuilder
            .Build(queryModel, ReBuildExtensionDict(extensiveConfigs, filters?.Keys.ToList()))
            .Select(x =>
            {
                _logger.LogTrace("Dashboard query WAX generated =====> \n {0}", x.ToDaxString());
                GrapeCity.Enterprise.Analysis.Modeling.Query.Model.QueryTable model = daxEngine.Build(x.QueryStatement);
                // Raw tables are limited to one row above the cap. With the default cap of 10000
                // the limit is 10001.
                if (x.TableType == TableType.RawTable)
                {
                    //获得所有行必须指定Limit，查询有Limit指定的行数加1(在后面SQL执行时判断实际数据量是否超出Limit指定的行数)
                    model.Limit = _maxQueryDataRows + 1;

                }
                executeEngine.SetSecurityFilter(filters, filterBuilder.Parameters);
                var queryResult = executeEngine.BuildQueryModel(model);
                _logger.LogTrace("Dashboard query SQL generated from WAX =====> \n {0}", queryResult.Query);

                return new BuildResult
                {
                    ModelId = x.ModelID, SQL = queryResult.Query, Handler = x.Handler,
                    Entities = queryResult.Entities.ToList(),
                    Parameters = queryResult.Parameters
                };
            }).ToList();
        
        return results;
    }

    /// <summary>
    /// Copies the configs and adds SecurityFilterTableNames when filter tables exist; Add throws if
    /// the configs already contain that key. The method returns a dictionary even when the configs
    /// are null.
    /// </summary>
    private Dictionary<string, object?>? ReBuildExtensionDict(IReadOnlyDictionary<string, object>? extensiveConfigs,
        List<string>? securityFilterTableNames)
    {
        var dictObj = new Dictionary<string, object?>();
        if (extensiveConfigs != null)
        {
            foreach (var kv in extensiveConfigs)
            {
                dictObj.Add(kv.Key, kv.Value);
            }
        }

        if (securityFilterTableNames?.Any() is true)
        {
            dictObj.Add("SecurityFilterTableNames", securityFilterTableNames);
        }

        return dictObj;
    }

    /// <summary>
    /// Reads the model synchronously. Only deserialization failure is mapped, to 78003 with the
    /// inner exception kept. Missing documents and permission errors propagate as the storage layer
    /// raises them.
    /// </summary>
    private IDataAnalysisModel ReadModelContent(string modelDocumentId)
    {
        IDataAnalysisModel? dataModel;
        try
        {
            using var session = OpenExecuteSession();
            dataModel = session.GetAttachmentContent<Document, IDataAnalysisModel>(modelDocumentId);
        }
        catch (AttachmentDeserializationException<IDataAnalysisModel> ex)
        {
            throw new ModelXAnalyzerException("Failed to read model data from document.", ex.InnerException)
                { ErrorCode = 78003 };
        }

        return dataModel;
    }

    /// <summary>
    /// Adds each query parameter to the command. The provider whose name matches the literal in the
    /// comparison uses the bare parameter name; every other provider uses the name formatted by its
    /// syntax provider.
    /// </summary>
    private void SetParameters(DbCommand cmd, IEnumerable<IQueryParameter> Parameters, string? providerName,
        IDataSourceBridge datasourceBridge)
    {
        SyntaxProvider pr = SyntaxProviderFactory.GetSyntaxProvider(providerName);
        foreach (var p in Parameters)
        {
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "ClickHouse".ToLower().Equals(providerName.ToLower()) ? p.Name : p.GetParameterName(pr);
            // When the declared CLR type is object, the value is converted by data type alone;
            // otherwise the CLR type also guides the conversion. The provider name is passed in
            // both cases.
            parameter.Value = p.TypeName == typeof(object)
                ? ParameterValueConverter.ConvertParameterValue(p.DataType, p.Value, providerName)
                : ParameterValueConverter.ConvertParameterValue(p.TypeName, p.DataType, p.Value, providerName);
            if (p.IsDate)
            {
                // The bridge may return a different parameter object for dates, so the returned
                // object is the one added.
                parameter = datasourceBridge.MarkCommandParameterIsDate(parameter);
            }

            cmd.Parameters.Add(parameter);
        }
    }

    /// <summary>
    /// Runs the pre-SQL on the same opened connection as the main command, so tables it creates are
    /// available to the query. Null or empty pre-SQL does nothing.
    /// </summary>
    private void SetupTempDatabaseTable(DbConnection openedConnection, string? preSQL)
    {
        if (!string.IsNullOrEmpty(preSQL))
        {
            using var tmpCmd = openedConnection.CreateCommand();
            tmpCmd.CommandText = preSQL;
            tmpCmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Opens a connection, runs the optional pre-SQL, executes the SQL and returns the connection
    /// and reader together; the caller owns both. The work runs synchronously and the result is
    /// wrapped in a completed task.
    /// </summary>
    internal Task<(IDbConnection, IDataReader)> ExecuteDbCommandAsync(
        IEmbeddedDataSource underlyingDataSource,
        string connectionString, string sql, IEnumerable<IQueryParameter> queryParameters,
        bool isCacheMode,
        string? preSQL)
    {
        var connection = _datasourceBridge.CreateConnection(underlyingDataSource.Provider, connectionString);
        try
        {
            // A failure to open is mapped to 79006 after the connection is disposed.
            connection.Open();
        }
        catch (Exception e)
        {
            connection.Dispose();
            throw new AnalysisServiceException(
                    "Failed to open connection against analysis database.", e)
                { ErrorCode = 79006 };
        }

        DbCommand? command = null;
        try
        {
            SetupTempDatabaseTable(connection, preSQL);

            command = connection.CreateCommand();
            command.CommandText = sql;
            SetParameters(command, queryParameters, underlyingDataSource.Provider, _datasourceBridge);
            try
            {
                // On success the command is not disposed and the connection stays open, because
                // the reader reads through it.
                var reader = command.ExecuteReader();
                return Task.FromResult<(IDbConnection, IDataReader)>((connection,
                    isCacheMode ? new ReaderConverter(reader) : (IDataReader)reader));
            }
            catch (Exception e)
            {
                _logger.LogError("ERROR SQL is:{0}", sql);
                // The failing SQL is logged before the error is wrapped as 79007.
                throw new AnalysisServiceException(
                        "Failed to execute command against analysis database.", e)
                    { ErrorCode = 79007 };
            }
        }
        catch
        {
            // This outer catch also sees the 79007 exception and any failure from the pre-SQL or
            // parameter setup. The command and connection are disposed on each of those paths
            // before rethrowing.
            command?.Dispose();
            connection.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Looks up DBD_QUERY_CACHE_EXP followed by the model id in the URL-decoded dashboard meta and
    /// converts the entry to seconds. A missing entry, a disabled entry or invalid JSON gives 0,
    /// and parse failures are logged as warnings.
    /// </summary>
    private int GetRelativeExpirationFromMeta(string meta, string dataModelId)
    {
        var decodedMeta = HttpUtility.UrlDecode(meta);
        // The emptiness check is on the raw meta. A null or empty meta returns 0 before any JSON
        // parsing.
        if (string.IsNullOrEmpty(meta))
        {
            return 0;
        }


        try
        {
            // The token path is built from the model id, so for model id abc the path is
            // DBD_QUERY_CACHE_EXP.abc.
            var jObject = JsonConvert.DeserializeObject<JObject>(decodedMeta);
            var dbdQueryCacheExp =
                jObject.SelectToken("DBD_QUERY_CACHE_EXP." + dataModelId)?.ToObject<DbdQueryCacheExp>();
            return dbdQueryCacheExp?.TotalSeconds() ?? 0;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed to read the query cache expiration setting from the meta of the dashboard " +
                                  dataModelId);
        }

        return 0;
    }

    /// <summary>
    /// Gathers claim values for everything the model depends on: placeholders in data source
    /// connection strings, unless ignored, followed by security-filter properties. The two lists
    /// are concatenated without removing duplicates, so a property used in both places is resolved
    /// twice. The method throws when any needed claim is absent.
    /// </summary>
    internal (string[] UserContextValues, string[] OrgContentValues) ComputeContextValues(
        IDataAnalysisModel modelContent,
        bool ignoreDataSourceContext = false)
    {
        string[] userContextProperties = new string[0];
        string[] orgContextProperties = new string[0];
        if (!ignoreDataSourceContext)
        {
            (userContextProperties, orgContextProperties) = ParseDatasourceContexts(modelContent);
        }

        var (userContextProperties2, orgContextProperties2) = GrabModelFilterContextx(modelContent.Model);

        return FillContextValues(userContextProperties.Concat(userContextProperties2),
            orgContextProperties.Concat(orgContextProperties2), _user);
    }

    /// <summary>
    /// Uses sets, so a placeholder that appears in several data sources is counted once. The arrays
    /// take the sets' enumeration order.
    /// </summary>
    private (string[] UserContextProperties, string[] OrgContentProperties) ParseDatasourceContexts(
        IDataAnalysisModel modelContent)
    {
        var userContextProperties = new HashSet<string>();
        var orgContentProperties = new HashSet<string>();

        foreach (var datasource in modelContent.DataSources)
        {
            // Each referenced data source is read from storage here, with one session per source.
            var connectionString = ParseConnectionString(datasource);

            var (userContext, orgContext) = GrabContextProperties(connectionString);
            foreach (var prop in userContext)
            {
                userContextProperties.Add(prop);
            }

            foreach (var prop in orgContext)
            {
                orgContentProperties.Add(prop);
            }
        }

        return (userContextProperties.ToArray(), orgContentProperties.ToArray());
    }

    /// <summary>
    /// Returns the connection string to scan: an embedded source's own string, or the stored string
    /// of the referenced datasource document. Any other source type throws
    /// InvalidOperationException.
    /// </summary>
    private string ParseConnectionString(IDataSource datasource)
    {
        if (datasource.Type == DataSourceType.Embedded)
        {
            return datasource.Read<IEmbeddedDataSource>().ConnectionString;
        }
        else if (datasource.Type == DataSourceType.Referenced)
        {
            var refDatasource = datasource.Read<IReferencedDatasource>();
            DataSourceDocument? dbDatasource;
            using (var executeSession = OpenExecuteSession())
            {
                dbDatasource =
                    executeSession.GetAttachmentContent<Document, DataSourceDocument>(refDatasource.DocumentId);
            }

            return dbDatasource.ConnectionString;
        }
        else
        {
            throw new InvalidOperationException($"Unsupported IDataSource type {datasource.Type}");
        }
    }

    /// <summary>
    /// Copies the bridge's entity parameters into model-view parameters under the same keys. Each
    /// value type is converted to the service data type.
    /// </summary>
    private static Dictionary<string, List<ModelViewBuilder.UsedEntityParameter>> ConvertEntityParameters(
        IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>> parameters)
    {
        var dic = new Dictionary<string, List<ModelViewBuilder.UsedEntityParameter>>();
        foreach (var p in parameters)
        {
            dic[p.Key] = p.Value.Select(v => new ModelViewBuilder.UsedEntityParameter()
            {
                IsMultivalued = v.IsMultivalued,
                LiteralValue = v.LiteralValue,
                ParameterName = v.ParameterName,
                ValueType = v.ValueType.ToServiceDataType()
            }).ToList();
        }

        return dic;
    }

    /// <summary>
    /// Produces the model that is actually queried. In cache mode it finds the cluster node for
    /// schema N plus the document id and rebuilds the model: each entity binds to a table named by
    /// its entity id in that schema, and each attribute binds to its quoted attribute id. In
    /// embedded mode it records the referenced datasource id and resolves referenced sources on a
    /// deep clone.
    /// </summary>
    internal async Task<(string, IDataAnalysisModel)> PatchModelContentAsync(string dataModelDocumentId,
        IDataAnalysisModel dataModel)
    {
        string? refDatasourceId = null;
        IDataAnalysisModel? patchedModel = null;
        if (dataModel.Type == ModelType.CacheMode)
        {
            // For document id 42 the schema name is N42, and the cluster client looks up the node
            // by that name.
            var schemaName = "N" + dataModelDocumentId;
            MonetDbNode node = await _monetDbClusterClient.FindMonetDbNodeAsync(schemaName, CancellationToken.None);
            var modelBuilder = ModelBuilderFactory.GetModelBuilder()
                .UseEmbeddedDatasource(new EmbeddedDataSource
                {
                    Provider = "MonetDB", ConnectionString = node.ConnectionString
                });
            var dsUtil = _datasourceBridgeFactory.GetUtility("MonetDB");
            foreach (var entity in dataModel.Model.Entities)
            {
                // Entity and attribute names are trimmed of reserved keywords for the WAX engine,
                // while bindings are built only from ids.
                modelBuilder.AddEntity(ExtensionHelper.TrimReservedKeywordsForWaxEngine(entity.Name), entityBuilder =>
                {
                    entityBuilder.SetEntityId(entity.Id)
                        .SetDataSource(DataSourceType.Embedded)
                        .SetBinding(dsUtil.GetFullyQualifiedName(schemaName, entity.Id), EntityBindingType.Table);
                    if (entity.IsHidden)
                    {
                        entityBuilder.Hide();
                    }

                    foreach (var attr in entity.Attributes)
                    {
                        entityBuilder.AddAttribute(ExtensionHelper.TrimReservedKeywordsForWaxEngine(attr.Name),
                            attrBuilder =>
                            {
                                attrBuilder.SetAttributeId(attr.Id)
                                    .SetBinding(dsUtil.QuoteName(attr.Id), AttributeBindingType.NativeAttribute)
                                    .SetCLRDataType(attr.CLRDataTypeName)
                                    .SetDataType(attr.DataType)
                                    .SetDataVizAIHint(attr.DataVizAIHint)
                                    .SetIsDate(attr.IsDate)
                                    .IsNullable(attr.IsNullable)
                                    .IsUnique(attr.IsUnique)
                                    .SetOriginName(attr.OriginName);
                                if (attr.IsHidden)
                                {
                                    attrBuilder.Hide();
                                }

                                // Security filters are matched to the attribute by reference
                                // within the original model and copied onto the rebuilt attribute.
                                var filters = dataModel.Model.SecurityFilters.Where(p => p.SourceAttribute == attr);
                                foreach (var f in filters)
                                {
                                    attrBuilder.AddSecurityFilter(f.Operator, f.ContextType, f.ContextPropertyName);
                                }
                            });
                    }
                });
            }

            foreach (var relation in dataModel.Model.Relations)
            {
                modelBuilder.AddRelation(relation.Name, relationBuilder =>
                {
                    if (relation.BidirectionCrossFiltering)
                    {
                        relationBuilder.EnableBiDirectionCrossFiltering();
                    }

                    if (relation.IsInactive)
                    {
                        relationBuilder.Deactive();
                    }

                    // Relation endpoints are resolved by attribute id in the rebuilt model, where
                    // ids are preserved. The entity on each side is the owner of the first source
                    // or target attribute.
                    var src = new List<Func<IEntity, IAttribute>>();
                    foreach (var originRelationSource in relation.Sources)
                    {
                        // Each lambda captures its own loop variable, because C# foreach creates a
                        // fresh variable on every iteration.
                        src.Add(entity => entity.FindAttributeById(originRelationSource.Id));
                    }

                    var tar = new List<Func<IEntity, IAttribute>>();
                    foreach (var originRelationTarget in relation.Targets)
                    {
                        tar.Add(entity => entity.FindAttributeById(originRelationTarget.Id));
                    }

                    relationBuilder
                        .SetRelationType(relation.Type)
                        .SetSource(model => model.FindEntityById(relation.Sources.First().OwnerEntity.Id), src.ToArray())
                        .SetTarget(model => model.FindEntityById(relation.Targets.First().OwnerEntity.Id), tar.ToArray());
                });
            }

            patchedModel = modelBuilder.Build();
        }
        else if (dataModel.Type == ModelType.EmbeddedMode)
        {
            // Single throws unless the model has exactly one data source.
            var firstDatasource = dataModel.DataSources.Single();
            if (firstDatasource.Type == DataSourceType.Referenced)
            {
                var refDatasource = firstDatasource.Read<IReferencedDatasource>();
                refDatasourceId = refDatasource.DocumentId;
            }

            // Only handle datasource of referenced data source.
            if (dataModel.DataSources.Any(ds => ds.Type == DataSourceType.Referenced))
            {
                // The deep clone leaves the caller's model unchanged. Each referenced source is
                // replaced by an embedded source built from the stored datasource document's
                // provider and connection string.
                patchedModel = DataAnalysisModelSerializer.DeepClone(dataModel)!.ParseReferencedDataSource(
                    refDatasource =>
                    {
                        using var session = OpenExecuteSession();
                        var dataSource =
                            session.GetAttachmentContent<Document, DataSourceDocument>(refDatasource.DocumentId);
                        return new EmbeddedDataSource
                        {
                            ConnectionString = dataSource.ConnectionString, Provider = dataSource.Provider
                        };
                    });
            }
            else
            {
                // A model with only embedded sources is returned as it is, without cloning.
                patchedModel = dataModel;
            }
        }

        return (refDatasourceId, patchedModel);
    }

    /// <summary>
    /// One compiled query: the split model id it answers, its SQL and parameters, the entity names
    /// it touches, and an optional reader transform.
    /// </summary>
    private class BuildResult
    {
        public string ModelId { get; set; }
        public string SQL { get; set; }
        public Func<IDataReader, IDataReader>? Handler { get; set; }

        public IEnumerable<IQueryParameter> Parameters { get; set; }

        /// <summary>
        /// These names drive both the selection of local entities and the JSON rebinding.
        /// </summary>
        public IReadOnlyList<string> Entities { get; set; }
    }

    /// <summary>
    /// Rebuilds the model with a JSON embedded source that reuses the original connection string.
    /// Each entity's binding is replaced by the mapped name when entityInfoDic holds its binding
    /// plus name; unmapped entities keep their binding. Attributes keep their own bindings and
    /// binding types, and entity parameter collections are carried over.
    /// </summary>
    internal IDataAnalysisModel SetUsedEntityBinding(IDataAnalysisModel dataModel,
        Dictionary<string, string> entityInfoDic)
    {
        IDataAnalysisModel patchedModel = null;
        var modelBuilder = ModelBuilderFactory.GetModelBuilder()
            .UseEmbeddedDatasource(new EmbeddedDataSource
            {
                Provider = "JSON",
                ConnectionString = dataModel.DataSources.Single().Read<IEmbeddedDataSource>().ConnectionString
            });
        foreach (var entity in dataModel.Model.Entities)
        {
            modelBuilder.AddEntity(entity.Name, entityBuilder =>
            {
                // The lookup key must be built exactly as in PostBuildForJson, binding followed by
                // name; otherwise the entity keeps its original binding.
                entityBuilder.SetEntityId(entity.Id)
                    .SetDataSource(DataSourceType.Embedded)
                    .SetBinding(entityInfoDic.TryGetValue(entity.Binding + entity.Name, out var strBinging) ? strBinging : entity.Binding, EntityBindingType.Table)
                    .SetEntityParameterCollection(entity.EntityParameterCollection);
                if (entity.IsHidden)
                {
                    entityBuilder.Hide();
                }

                foreach (var attr in entity.Attributes)
                {
                    entityBuilder.AddAttribute(attr.Name, attrBuilder =>
                    {
                        attrBuilder.SetAttributeId(attr.Id)
                            .SetBinding(attr.Binding, attr.BindingType)
                            .SetCLRDataType(attr.CLRDataTypeName)
                            .SetDataType(attr.DataType)
                            .SetDataVizAIHint(attr.DataVizAIHint)
                            .SetIsDate(attr.IsDate)
                            .IsNullable(attr.IsNullable)
                            .IsUnique(attr.IsUnique)
                            .SetOriginName(attr.OriginName);
                        if (attr.IsHidden)
                        {
                            attrBuilder.Hide();
                        }

                        var filters = dataModel.Model.SecurityFilters.Where(p => p.SourceAttribute == attr);
                        foreach (var f in filters)
                        {
                            attrBuilder.AddSecurityFilter(f.Operator, f.ContextType, f.ContextPropertyName);
                        }
                    });
                }
            });
        }

        foreach (var relation in dataModel.Model.Relations)
        {
            modelBuilder.AddRelation(relation.Name, relationBuilder =>
            {
                if (relation.BidirectionCrossFiltering)
                {
                    relationBuilder.EnableBiDirectionCrossFiltering();
                }

                if (relation.IsInactive)
                {
                    relationBuilder.Deactive();
                }

                var src = new List<Func<IEntity, IAttribute>>();
                foreach (var originRelationSource in relation.Sources)
                {
                    src.Add(entity => entity.FindAttributeById(originRelationSource.Id));
                }

                var tar = new List<Func<IEntity, IAttribute>>();
                foreach (var originRelationTarget in relation.Targets)
                {
                    tar.Add(entity => entity.FindAttributeById(originRelationTarget.Id));
                }

                relationBuilder
                    .SetRelationType(relation.Type)
                    .SetSource(model => model.FindEntityById(relation.Sources.First().OwnerEntity.Id), src.ToArray())
                    .SetTarget(model => model.FindEntityById(relation.Targets.First().OwnerEntity.Id), tar.ToArray());
            });
        }

        patchedModel = modelBuilder.Build();
        return patchedModel;
    }

    /// <summary>
    /// Packs into one connection string what the JSON query path needs: datasource id, session id
    /// and auth token, plus the JSON of the entity list, the SQL parameters of all build results
    /// and the entity parameters.
    /// </summary>
    private string? GenerateMemorydbConnectionString(string refDatasourceId, List<BuildResult> buildResults,
       List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.QueryEntity>? queryEntities,
        Dictionary<string, List<GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel.EntityParameter>>? entityParamDic,
        IReadOnlyDictionary<string, object>? extensiveConfigs)
    {
        var sessionId = Guid.NewGuid().ToString();
        // A SessionId entry in the configs, converted with ToString, is reused. Otherwise each
        // call gets a new GUID.
        if (extensiveConfigs?.ContainsKey("SessionId") == true)
        {
            var extensions = extensiveConfigs.Where(x => x.Key == "SessionId").ToDictionary(k => k.Key, v => v.Value);
            if (extensions.TryGetValue("SessionId", out object sValue))
            {
                sessionId = sValue.ToString();
            }
        }

        var queryEntitiesStr = JsonConvert.SerializeObject(queryEntities);
        // The parameters of every build result are flattened into one list.
        var sqlParameters = buildResults.SelectMany(r => r.Parameters).ToList();
        var sqlParamStr = JsonConvert.SerializeObject(sqlParameters);
        var entityParamsStr = JsonConvert.SerializeObject(entityParamDic);
        // DbConnectionStringBuilder quotes values, so a ';' or '=' inside the auth header value or
        // the serialized entity and parameter lists survives intact.
        string _connectionString = new DbConnectionStringBuilder
        {
            { "queryMode", "memorydbSerivce" },
            { "datasourceId", refDatasourceId },
            { "sessionId", sessionId },
            { "token", _authToken.ToString() },
            { "queryEntities", queryEntitiesStr },
            { "sqlParameters", sqlParamStr },
            { "entityParameters", entityParamsStr },
        }.ToString();
        return _connectionString;
    }

    private enum IntervalUnit
    {
        Second,
        Minute,
        Hour,
    }

    /// <summary>
    /// Cache expiry entry read from the dashboard meta. An interval of 5 with Minute gives 300
    /// seconds and 2 with Hour gives 7200. Caching turned off, a non-positive interval or no unit
    /// gives 0.
    /// </summary>
    private class DbdQueryCacheExp
    {
        public bool AllowCaching { get; set; }
        public int Interval { get; set; }

        public IntervalUnit? Unit { get; set; }

        public bool IsEnabled()
        {
            return AllowCaching && Interval > 0 && (Unit is not null);
        }

        public int TotalSeconds()
        {
            if (!IsEnabled())
            {
                return 0;
            }

            // Unit is non-null here because IsEnabled already checked it.
            return Unit!.Value switch
            {
                IntervalUnit.Second => this.Interval,
                IntervalUnit.Minute => this.Interval * 60,
                IntervalUnit.Hour => this.Interval * 60 * 60,
                _ => throw new InvalidOperationException($"Unsupported cache expiration interval unit {Unit.Value}")
            };
        }
    }

    /// <summary>
    /// Storage identity built from claims: the key from the userid claim, the name from the
    /// identity, the email from the email claim or empty, the roles from all role claims, and the
    /// full claim list in ExtendedInfo.
    /// </summary>
    private class DbUser : IUser
    {
        public DbUser(string key, string friendlyName, string email, string[] roles)
        {
            Key = key;
            FriendlyName = friendlyName;
            Email = email;
            Roles = roles;
        }

        public DbUser(ClaimsPrincipal principalUser)
        {
            // First throws InvalidOperationException when the principal has no userid claim, so
            // every session open fails for such a user.
            Key = principalUser.Claims.First(c => c.Type == "userid").Value;
            FriendlyName = principalUser.Identity.Name;
            Email = principalUser.Claims.FirstOrDefault(c => c.Type == "email")?.Value ?? "";
            Roles = principalUser.Claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray();
            ExtendedInfo = new Dictionary<string, object> { { "Claims", principalUser.Claims } };
        }

        public string Key { get; }
        public string FriendlyName { get; }
        public string Email { get; }
        public string[] Roles { get; }
        public IReadOnlyDictionary<string, object> ExtendedInfo { get; }

        /// <summary>
        /// Legacy personal roles are the same role array.
        /// </summary>
        public string[] GetLegacyPersonalRoles()
        {
            return Roles;
        }
    }

    /// <summary>
    /// Returns true only when Pivots is non-null and non-empty.
    /// </summary>
    private bool IsPivotTable(AggregationModel model)
    {
        return model.Pivots?.Any() == true;
    }

    /// <summary>
    /// Builds the 79015 error and stores the missing property name in Data under Property, so
    /// handlers can report which claim was needed.
    /// </summary>
    internal static Exception PropertyNotFoundOnUserContextError(string property)
    {
        var ex = new AnalysisServiceException("Specified property not found on current user-context in this data model.")
            { ErrorCode = 79015 };
        ex.Data.Add("Property", property);
        return ex;
    }

    /// <summary>
    /// Builds the 79016 counterpart for organization context, storing the property without its
    /// tenant$ prefix.
    /// </summary>
    internal static Exception PropertyNotFoundOnOrgContextError(string property)
    {
        var ex = new AnalysisServiceException(
                "Specified property not found on current organization-context in this data model.")
            { ErrorCode = 79016 };
        ex.Data.Add("Property", property);
        return ex;
    }
}
