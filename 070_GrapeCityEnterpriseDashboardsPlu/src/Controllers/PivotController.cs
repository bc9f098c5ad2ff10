/*
 * Serves the pivot API. It lists the datasets a caller can use: either everything the analyzers
 * expose, or only the datasets a saved or draft dashboard references. It returns field schemas for
 * requested dataset ids, and it runs pivot and table aggregation queries against one dataset.
 * Datasets are classified from their stored document type and file extension into one of four
 * model kinds. That kind picks the analyzer, resolved from the scoped service provider, that
 * answers the request. The schema and query actions check dataset permission first and report
 * failures per dataset or per pivot id inside a 200 response. When auditing is enabled in
 * configuration, a pivot run also queues an audit record in the background.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Plugin.ViewModels;
using GrapeCity.Enterprise.Dashboards.Plugin.ErrorHandling;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Dashboards.Core.ErrorHandling;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    /// <summary>
    /// Every action sits under /api/pivot, requires authorization and sends no-store, no-location
    /// caching headers, so each call reaches the server again.
    /// </summary>
    [Route("/api/pivot")]
    [Authorize]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class PivotController : Controller
    {
        private readonly ILogger<PivotController> _logger;
        /// <summary>
        /// Used only to build AnalysisServiceErrorModel and CotManagerExceptionModel instances; the
        /// permission checks themselves use the PermissionHelper injected into each action.
        /// </summary>
        private readonly PermissionHelper _permissionHelper;
        /// <summary>
        /// Provider from which the schema and pivot paths resolve, on demand, only the analyzer
        /// that matches the dataset's kind.
        /// </summary>
        private readonly IServiceProvider _scopedServices;

        public PivotController(PermissionHelper permissionHelper, IServiceProvider scopedServices,
            ILogger<PivotController> logger)
        {
            _permissionHelper = permissionHelper;
            _scopedServices = scopedServices;
            _logger = logger;
        }

        /// <summary>
        /// Kind of data source behind a dataset document, decided by DetectAnalysisModelType from
        /// document type plus file extension; it selects both the analyzer and the shape of the
        /// schema response.
        /// </summary>
        private enum AnalysisModelType
        {
            COT = 0,
            StreamDataset = 1,
            PushDataset = 2,
            AnalyticModel = 3,
        }

        /// <summary>
        /// With a dashboardId, returns only the datasets and analytic models that dashboard
        /// references, mapping a missing dashboard to 404, no permission to 403 and any other
        /// failure to 500. Without one, it lists every dataset the four analyzers expose, and
        /// failures on that path are not caught here.
        /// </summary>
        [HttpGet("datasets")]
        public async Task<IActionResult> GetDatasets(
            [FromQuery]string dashboardId,
            [FromServices]IDocumentDraftService documentDraftService,
            [FromServices]IStorageSession session,
            [FromServices]ICOTAnalyzer cotAnalyzer,
            [FromServices]IStreamDatasetAnalyzer streamDatasetAnalyzer,
            [FromServices]IPushDatasetAnalyzer pushDatasetAnalyzer,
            [FromServices]IModelXAnalyzer analyticModelAnalyzer)
        {
            IEnumerable<dynamic> datasets = null;
            if (dashboardId != null)
            {
                try
                {
                    datasets = await GetReferencedDatasetsAsync(dashboardId, documentDraftService, session, cotAnalyzer, streamDatasetAnalyzer,pushDatasetAnalyzer);
                }
                catch (EntityNotFoundException e)
                {
                    _logger.LogError(e, $"dashboard {dashboardId} not found.");
                    return NotFound(new NotFoundErrorModel(dashboardId, "", DocumentType.Dashboard));
                }
                catch (NoEntityPermissionException e)
                {
                    _logger.LogError(e, $"No access to dashboard {dashboardId}.");
                    return StatusCode(403, new UnauthorizedErrorModel(dashboardId, "", DocumentType.Dashboard));
                }
                catch(Exception e)
                {
                    _logger.LogError(e, $"Get dashboard {dashboardId} failure.");
                    return StatusCode(500);
                }
            }
            else
            {
                datasets = await GetAllDatasetsAsync(cotAnalyzer, streamDatasetAnalyzer,pushDatasetAnalyzer, analyticModelAnalyzer);
            }

            return Ok(datasets);
        }

        /// <summary>
        /// Returns one entry per requested id, keyed by id: either the schema object or an error
        /// model when the id is missing, not permitted or fails in analysis. Ids are handled one
        /// after another, and a duplicate id keeps its first entry because TryAdd leaves existing
        /// keys alone. Any exception escaping the loop, such as a null body or null Ids, turns the
        /// whole call into 400.
        /// </summary>
        [HttpPost("datasets/schema")]
        public async Task<IActionResult> GetDatasetSchema(
            [FromQuery]string dashboardId,
            [FromBody]DatasetSchemaModel datasetsRequest,
            [FromServices]PermissionHelper permissionHelper,
            [FromServices]IExecuteSession executeSession)
        {
            try
            {
                var ids = datasetsRequest.Ids;
                var resultList = new ConcurrentDictionary<string, object>();
                foreach (var datasetId in ids)
                {
                    try
                    {
                        // The two recognised permission failures are stored against this id and
                        // the loop moves on; any other exception from the check escapes to the
                        // outer catch and ends the call as 400.
                        await permissionHelper.CheckDatasetPermissionAsync(datasetId);
                    }
                    catch (DocumentNotFoundException e)
                    {
                        resultList.TryAdd(datasetId, NotFoundErrorModel.FromException(e));
                        continue;
                    }
                    catch (NotPermittedException e)
                    {
                        resultList.TryAdd(datasetId, UnauthorizedErrorModel.FromException(e));
                        continue;
                    }

                    try
                    {
                        // Failures that GetDatasetSchemaAsync returns as error models, rather than
                        // throws, are stored here like a normal schema.
                        var dataset = await GetDatasetSchemaAsync(datasetId, executeSession);
                        resultList.TryAdd(datasetId,dataset);
                    }
                    catch (AnalysisServiceException e) when 
                        (AnalysisServiceErrorModel.ErrorCodeMapping.ContainsKey(e.ErrorCode))
                    {
                        // Only analysis errors whose code appears in ErrorCodeMapping get a
                        // specific error model; other codes fall through to the generic catch
                        // below.
                        _logger.LogError(e, "Failed to process datasetSchema tasks in AnalysisService.");
                        resultList.TryAdd(datasetId, new AnalysisServiceErrorModel(e, _permissionHelper));
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Failed to process datasetSchema tasks.");
                        // For any other failure the id maps to a 500 status result object stored
                        // as a dictionary value, while the response itself stays 200.
                        var statusCodeResult = StatusCode(500);
                        resultList.TryAdd(datasetId, statusCodeResult);
                    }
                }

                // Returns 200 even when every entry is an error model, so callers must inspect
                // each value.
                return Ok(resultList);
            }
            catch
            {
                return BadRequest(new ModelInvalidErrorModel(nameof(datasetsRequest)));
            }
        }

        /// <summary>
        /// Builds an audit record from request headers, the server's local address and the stored
        /// document's title, type and version. It then hands the record to the audit service on a
        /// thread-pool task that is not awaited, so writing the log does not delay the response.
        /// Any exception while reading the document or building the record is discarded by the
        /// empty catch, so auditing cannot change the calling action's result. Exceptions inside
        /// the queued task are not observed here.
        /// </summary>
        private static void AddRequestAuditLog(IAuditLogService auditLogService,
            IExecuteSession executeSession, HttpContext httpContext, string requestId, string actionType,
            string documentId ,string description, string datasetQuery)
        {
            var ip = httpContext.Connection.LocalIpAddress.ToString();
            var userInfo = httpContext.User;
            // Client address, device and source come from the request headers RemoteIpAddress,
            // RequestDevice and RequestSource, not from the connection; an absent header leaves
            // the value empty.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out StringValues remoteIpAddress);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out StringValues requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
            try
            {
                // Document name, type and version in the record come from this envelope; in the
                // pivot flow documentId is the dataset id.
                var documentEnv = executeSession.Get<Document>(documentId);
                var auditLogRequestInfo = new RequestInfo()
                {
                    RequestID = requestId,
                    ActionType = actionType,
                    RequestDevice = requestDevice,
                    RequestSource = requestSource,
                    DocumentId = documentId,
                    DocumentName = documentEnv.Value.Title,
                    DocumentType = documentEnv.Value.DocumentType,
                    DocumentVersion = documentEnv.Version.ToString(),
                    ClientIP = remoteIpAddress,
                    ServerIP = ip,
                    Description = description,
                    DatasetQuery = datasetQuery
                };
                // userInfo was captured above, so the background work still has the principal
                // after the request ends.
                Task.Run(() =>
                {
                    auditLogService.AddRequestLog(auditLogRequestInfo, userInfo);
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs one or more aggregation queries against one dataset and returns Pivot and Table
        /// maps from each pivot or table id to its column arrays or to an error model. An
        /// unparsable body, an empty query list or an unexpected exception from the permission
        /// check gives 400. A missing dataset gives 404, and no permission gives 403. A failure
        /// while resolving the culture, choosing the analyzer or auditing gives 500. A failure
        /// inside one query is recorded against that query's ids, and the remaining queries still
        /// run.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Pivot(
            [FromQuery]string datasetId,
            [FromQuery]string dashboardId,
            [FromQuery]string sessionId,
            [FromBody]string pivotRequest,
            [FromServices]PermissionHelper permissionHelper,
            [FromServices]IConfiguration configuration,
            [FromServices]ICorrelationContextAccessor correlationContextAccessor,
            [FromServices]IAuditLogService auditLogService,
            [FromServices]IExecuteSession executeSession)
        {
            try
            {
                _logger.LogDebug("pivotRequest: {0}",pivotRequest);
                // The body is a JSON string parsed into a list of queries; a parse failure lands
                // in the outermost catch and is reported as an invalid pivotRequest.
                List<AggregationModel> models = AggregationModel.FromJsons(pivotRequest);
                _logger.LogDebug("dashboardId: {0}", dashboardId);
                try
                {
                    _logger.LogDebug(" try to CheckDatasetPermissionAsync");
                    await permissionHelper.CheckDatasetPermissionAsync(datasetId);
                }
                catch (DocumentNotFoundException e)
                {
                    return NotFound(NotFoundErrorModel.FromException(e));
                }
                catch (NotPermittedException e)
                {
                    return StatusCode(403, UnauthorizedErrorModel.FromException(e));
                }

                try
                {
                    // The culture name falls back to the configuration value ProductEdition, and
                    // the first language in Accept-Language overrides it. Example:
                    // "fr-FR,fr;q=0.9,en;q=0.8" splits on ',' to "fr-FR" and then on ';' to
                    // "fr-FR", while "en;q=0.5" alone yields "en".
                    string userLangs = configuration["ProductEdition"];
                    StringValues custAcceptLanguage = Request.Headers["Accept-Language"];
                    if (custAcceptLanguage.Count > 0)
                    {
                        var userLang = custAcceptLanguage.ToString().Split(',').FirstOrDefault()
                            ?.Split(';').FirstOrDefault();
                        if (!string.IsNullOrEmpty(userLang))
                            userLangs = userLang;
                    }
                    // An unknown culture name, or a null one when neither source supplies a value,
                    // throws here and is answered with 500 by the catch below.
                    var cultureInfo = new CultureInfo(userLangs);
                    // Only FirstDayOfWeek matters: en-US, which starts on Sunday, gives
                    // Western_traditional, and de-DE, which starts on Monday, gives ISO_8601.
                    var weekType = GetWeekType(cultureInfo);
                    // Without a caller-supplied sessionId, each such request gets its own newly
                    // generated id.
                    var curSessionId = sessionId??Guid.NewGuid().ToString();
                    // Passed unchanged to every Analyze call in this request, so all queries share
                    // the same week type and session id.
                    Dictionary<string, object> extensionInfo = new Dictionary<string, object>
                    {
                        {"WeekType" , weekType},
                        {"SessionId" , curSessionId},
                    };
                    _logger.LogDebug("userLangs: {0}, WeekType: {1}, SessionId: {2}", userLangs, weekType, curSessionId);

                    if (models.Count > 0)
                    {
                        _logger.LogDebug("choose analyzer and analyze");
                        // The dataset document is loaded and classified once, and that single
                        // analyzer serves every query in the list.
                        var analyzer = ChooseDataAnalyzer(
                            await DetectAnalysisModelTypeAsync(datasetId, executeSession));
                        Dictionary<string, object> resultList = new Dictionary<string, object>();
                        Dictionary<string, object> tableList = new Dictionary<string, object>();
                        foreach (var query in models)
                        {
                            try
                            {
                                // These id sets decide which output map a returned model id goes
                                // into; an id in neither set is dropped.
                                var pivotIdList = new HashSet<string>(query.Pivots.Select(p => p.Id));
                                var tableIdList = new HashSet<string>(query.Tables.Select(t => t.Id));
                                var analysisResult = await analyzer.Analyze(
                                    dashboardId, datasetId, query, extensionInfo
                                );
                                foreach (var id in analysisResult.GetModelIdList())
                                {
                                    var analysisData = analysisResult.GetResultData(id);
                                    // Each model's result is copied into an array with one entry
                                    // per column, filled from GetColumnData in column order.
                                    var pivotData = new IReadOnlyList<object>[analysisData.ColumnCount];
                                    for (int i = 0; i < analysisData.ColumnCount; i++)
                                    {
                                        pivotData[i] = analysisData.GetColumnData(i);
                                    }

                                    if (pivotIdList.Contains(id))
                                    {
                                        // Add throws if the id was already stored by an earlier
                                        // query; that exception goes to the catch blocks below,
                                        // whose TryAdd calls leave stored entries unchanged.
                                        resultList.Add(id, pivotData);
                                    }
                                    else if (tableIdList.Contains(id))
                                    {
                                        tableList.Add(id, pivotData);
                                    }
                                }
                            }
                            catch (AnalysisServiceException e) when 
                                (AnalysisServiceErrorModel.ErrorCodeMapping.ContainsKey(e.ErrorCode))
                            {
                                _logger.LogError(e, "Failed to process pivot tasks in AnalysisService.");

                                // Each error path gives every pivot and table id of the failing
                                // query the same error model; TryAdd keeps results already stored
                                // for ids that succeeded earlier.
                                var analysisServiceErrorModel = new AnalysisServiceErrorModel(e, _permissionHelper);
                                foreach (var pivot in query.Pivots)
                                {
                                    resultList.TryAdd(pivot.Id, analysisServiceErrorModel);
                                }
                                foreach (var table in query.Tables)
                                {
                                    tableList.TryAdd(table.Id, analysisServiceErrorModel);
                                }
                            }
                            catch (Exception e) when
                                (CotManagerExceptionModel.ErrorCodeMapping.ContainsKey((int)e.Data["_errorCode"]))
                            {
                                // The filter above casts e.Data["_errorCode"] to int. If that key
                                // is absent, the cast throws inside the filter, which C# treats as
                                // a false filter, so the exception drops to the generic catch.
                                _logger.LogError(e, "Failed to process pivot tasks in Cot Manager.");

                                var cotManagerExceptionModel = new CotManagerExceptionModel(e, datasetId, _permissionHelper);
                                foreach (var pivot in query.Pivots)
                                {
                                    resultList.TryAdd(pivot.Id, cotManagerExceptionModel);
                                }
                                foreach (var table in query.Tables)
                                {
                                    tableList.TryAdd(table.Id, cotManagerExceptionModel);
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.LogError(e, "Failed to process pivot tasks.");
                                // A plain ErrorModel carries nothing from the exception, which is
                                // only logged.
                                var errorModel = new ErrorModel();
                                foreach (var pivot in query.Pivots)
                                {
                                    resultList.TryAdd(pivot.Id, errorModel);
                                }
                                foreach (var table in query.Tables)
                                {
                                    tableList.TryAdd(table.Id, errorModel);
                                }
                            }
                        }

                        // Auditing runs only when portal:auditlog:turnOnAuditing equals "true",
                        // ignoring case. It is recorded once per request, after all queries and
                        // even when some failed, with the correlation id as request id and the
                        // dataset as document.
                        var turnOnAuditing = configuration["portal:auditlog:turnOnAuditing"];
                        if (string.Equals(turnOnAuditing, "true", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var correlationId = 
                                correlationContextAccessor.CorrelationContext.CorrelationId;
                            AddRequestAuditLog(
                                auditLogService,
                                executeSession,
                                this.HttpContext,
                                correlationId,
                                "DataQuery",
                                datasetId,
                                "Query data successfully",
                                pivotRequest);
                        }

                        // ToDictionary copies both maps into new dictionaries, and the response
                        // serialises as an object with Pivot and Table properties.
                        object data = new
                        {
                            Pivot = resultList.ToDictionary(p => p.Key, p => p.Value),
                            Table = tableList.ToDictionary(p => p.Key, p => p.Value)
                        };
                        return Ok(data);
                    }
                    else
                    {
                        // A body that parses to an empty list is treated as invalid.
                        return BadRequest(new ModelInvalidErrorModel(nameof(pivotRequest)));
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed to process pivot tasks.");
                    return StatusCode(500);
                }
            }
            catch (Exception)
            {
                // Reached when parsing fails or when the permission check throws something other
                // than the two handled exceptions.
                return BadRequest(new ModelInvalidErrorModel(nameof(pivotRequest)));
            }
        }

        /// <summary>
        /// 通过 CultureInfo 实例推导周迁移类型
        /// </summary>
        private static WeekType GetWeekType(CultureInfo cultureInfo)
        {
            // Only Sunday maps to Western_traditional; Monday and every other first day, Saturday
            // for example, fall to ISO_8601.
            switch (cultureInfo.DateTimeFormat.FirstDayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return WeekType.Western_traditional;
                case DayOfWeek.Monday:
                default:
                    return WeekType.ISO_8601;
            }
        }

        /// <summary>
        /// Classifies the dataset, then builds a schema of the same outer shape for each kind:
        /// SemanticModel entries with Fields, plus Relationships, Type, LastUpdated and Sets. Plain
        /// datasets give one entity with empty relationships and sets, while analytic models give
        /// their visible entities, active relations and error-free calculated expressions. Some
        /// failures come back as error models instead of exceptions. Unsupported kinds and a COT
        /// dataset without entry metadata reach the final throw.
        /// </summary>
        private async Task<dynamic> GetDatasetSchemaAsync(string datasetId, IExecuteSession executeSession)
        {
            AnalysisModelType modelType = await DetectAnalysisModelTypeAsync(datasetId, executeSession);
            if (modelType == AnalysisModelType.COT)
            {
                var cotAnalyzer = _scopedServices.GetRequiredService<ICOTAnalyzer>();
                var entryMeta = await cotAnalyzer.GetEntryMeta(datasetId);
                // A null entryMeta skips this branch and ends at the InvalidOperationException at
                // the bottom, which GetDatasetSchema records as a 500 entry.
                if (entryMeta != null)
                {
                    //增加CloseLocalDataset视图无法读取数据集列信息的检查
                    if (!entryMeta.CanRead || entryMeta.EntryStatus == COTEntryStatus.Invalid)
                    {
                        // A synthetic AnalysisServiceException with code 79004 and the dataset id
                        // in Data goes through the usual AnalysisServiceErrorModel formatting; it
                        // is returned, not thrown.
                        var ex = new AnalysisServiceException(string.Empty)
                        {
                            ErrorCode = 79004
                        };
                        ex.Data.Add("DatasetId", datasetId);
                        return new AnalysisServiceErrorModel(ex, _permissionHelper);
                    }

                    return new
                    {
                        SemanticModel = new[]
                        {
                            new
                            {
                                // For COT, field Ids are bare column names, unlike the stream and
                                // push branches, which prefix the dataset title. DAType comes from
                                // the frontend type: "Number" gives 1 and every other type gives
                                // 2.
                                Id = entryMeta.DatasetDocumentId,
                                Name = entryMeta.DatasetDocumentTitle,
                                Fields = entryMeta.Columns.Select(c => new
                                    {
                                        Id = c.Name,
                                        Name = c.Name,
                                        Type = ColumnDataType.ToFrontendDataType(c.Type),
                                        DAType = ColumnDataType.ToFrontendDataType(c.Type) == "Number" ? 1 : 2, // 1: measure, 2: dimension
                                        c.IsContainTimeZone,
                                        c.DataVizAIHint,
                                    })
                            }
                        },
                        Relationships = new List<object>(),
                        Type = "dataset",
                        LastUpdated = entryMeta.LastUpdated,
                        Sets = new List<object>()
                    };
                }
            }
            else if (modelType == AnalysisModelType.StreamDataset)
            {
                var analyzer = _scopedServices.GetRequiredService<IStreamDatasetAnalyzer>();
                var streamingDataset = await analyzer.GetStreamingDataset(datasetId);
                return new
                {
                    SemanticModel =new[]
                    {
                        new
                        {
                            // Field Ids join dataset title and column name with the control
                            // character 0x1D, so title "Sales" and column "Qty" give
                            // "Sales\x1dQty"; IsContainTimeZone is always false here.
                            Id = streamingDataset.DatasetDocumentId,
                            Name = streamingDataset.DatasetDocumentTitle,
                            Fields = streamingDataset.Columns.Select(c => new
                            {
                                Id = streamingDataset.DatasetDocumentTitle + '\x1d' + c.Name,
                                Name = c.Name,
                                Type = ColumnDataType.ToFrontendDataType(c.Type),
                                DAType = ColumnDataType.ToFrontendDataType(c.Type) == "Number" ? 1 : 2, // 1: measure, 2: dimension
                                IsContainTimeZone = false,
                            })
                        }
                    },
                    Relationships = new List<object>(),
                    Type = "sdst",
                    LastUpdated = streamingDataset.LastUpdated,
                    Sets = new List<object>()
                };
            }
            else if (modelType == AnalysisModelType.PushDataset)
            {
                var analyzer = _scopedServices.GetRequiredService<IPushDatasetAnalyzer>();
                var pushDataset = await analyzer.GetPushDataset(datasetId);
                return new
                {
                    SemanticModel = new[]
                    {
                        new
                        {
                            // Same shape and Id rule as the streaming branch, differing only in
                            // the analyzer used and the Type tag "pdst".
                            Id = pushDataset.DatasetDocumentId,
                            Name = pushDataset.DatasetDocumentTitle,
                            Fields = pushDataset.Columns.Select(c => new
                            {
                                Id = pushDataset.DatasetDocumentTitle + '\x1d' + c.Name,
                                Name = c.Name,
                                Type = ColumnDataType.ToFrontendDataType(c.Type),
                                DAType = ColumnDataType.ToFrontendDataType(c.Type) == "Number" ? 1 : 2, // 1: measure, 2: dimension
                                IsContainTimeZone = false,
                            })
                        }
                    },
                    Relationships = new List<object>(),
                    Type = "pdst",
                    LastUpdated = pushDataset.LastUpdated,
                    Sets = new List<object>()
                };
            }
            else if (modelType == AnalysisModelType.AnalyticModel)
            {
                // Two lookups must both succeed: the model content from the analyzer and the
                // stored document, whose Modified time becomes LastUpdated. If either is missing,
                // the result is a not-found error model for the dataset.
                var analyzer = _scopedServices.GetRequiredService<IModelXAnalyzer>();
                var model = await analyzer.GetModelContent(datasetId);
                //模型不存在（可能被删除）
                if (model==null)
                {
                    _logger.LogError($"IDirectQueryService: can't find model by GetModelContent()");
                    var ex =
                        new DocumentNotFoundException(datasetId, "", DocumentType.Dataset);
                    return NotFoundErrorModel.FromException(ex);

                }
                
                // FirstOrDefault yields null when no document has this id, which the check below
                // relies on.
                var envelope = executeSession.Query<Document>().FirstOrDefault(p => p.Id == datasetId);
                //数据集不存在（可能被删除）
                if (envelope==null)
                {
                    _logger.LogError($"IDirectQueryService: target data model no longer exists");
                    var ex =
                        new DocumentNotFoundException(datasetId, "", DocumentType.Dataset);
                    return NotFoundErrorModel.FromException(ex);

                }
                
                // Hidden entities and hidden attributes are left out, and field Ids are entity
                // name, 0x1D and attribute name, while entity Ids come from the model. Inactive
                // relations and calculated expressions with errors are dropped. Kind is "measure"
                // for Measure expressions and "calculatedColumn" for every other type.
                return new
                {
                    SemanticModel = model.Entities.Where(entity => !entity.IsHidden).Select(entity =>
                        new
                        {
                            Id = entity.Id,
                            Name = entity.Name,
                            Fields = 
                                entity.Attributes
                                    .Where(attr=>!attr.IsHidden)
                                    .Select(attr => new
                                    {
                                        Id = entity.Name + '\x1d' + attr.Name,
                                        Name = attr.Name,
                                        Type = ColumnDataType.ToFrontendDataType(attr.DataType),
                                        DAType = ColumnDataType.ToFrontendDataType(attr.DataType) == "Number" ? 1 : 2,
                                        // 1: measure, 2: dimension
                                        attr.DataVizAIHint,
                                        attr.IsContainTimeZone,
                                    })
                                 ,
                            Parameters = EntityParameterHelper.GetNormalEntityParameters(entity.UsedEntityParameters)
                        }),
                    Relationships = model.Relations.Where(relation => !relation.IsInactive).Select(relation =>
                        new
                        {
                            Type = relation.Type,
                            From = relation.SourceEntity.Id,
                            To = relation.TargetEntity.Id,
                            BidirectionCrossFiltering = relation.BidirectionCrossFiltering
                        }),
                    Type = "smdsc",
                    LastUpdated = envelope.Modified,
                    Sets = model.CalculatedExpressions
                        .Where(exp => !exp.IsError)
                        .Select(exp => new
                        {
                            Type = ColumnDataType.ToFrontendDataType(exp.DataType),
                            ParentEntityName = exp.EntityId,
                            Name = exp.Name,
                            Kind = exp.Type == CalculatedExpressionViewType.Measure ? "measure" : "calculatedColumn",
                            Expression = exp.Expression,
                            Hidden = exp.IsHidden,
                        }),
                    
                };
            }

            // Reached for a kind not handled above and for a COT dataset whose entry metadata is
            // null.
            throw new InvalidOperationException($"Unsupported model type enum: {modelType}");
        }

        /// <summary>
        /// Type and extension are compared ignoring case, and leading dots are trimmed from the
        /// extension, so ".CDST" and "cdst" both mean COT. Type "dataset" with cdst, pdst or sdst
        /// gives COT, push or stream, and type "smdsc" needs extension modelx. Any other pair,
        /// including a dataset with an unknown extension, throws InvalidOperationException.
        /// </summary>
        private AnalysisModelType DetectAnalysisModelType(Envelope<Document> docEnv)
        {
            if (docEnv.Value.DocumentType.Equals("dataset", StringComparison.InvariantCultureIgnoreCase))
            {
                if (docEnv.Value.FileExt.TrimStart('.').Equals("cdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.COT;
                }
                else if (docEnv.Value.FileExt.TrimStart('.')
                    .Equals("pdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.PushDataset;
                }
                else if (docEnv.Value.FileExt.TrimStart('.')
                    .Equals("sdst", StringComparison.InvariantCultureIgnoreCase))
                {
                    return AnalysisModelType.StreamDataset;
                }
            }
            else if (docEnv.Value.DocumentType.Equals("smdsc", StringComparison.InvariantCultureIgnoreCase) &&
                     docEnv.Value.FileExt.TrimStart('.').Equals("modelx", StringComparison.InvariantCultureIgnoreCase))
            {
                return AnalysisModelType.AnalyticModel;
            }

            throw new InvalidOperationException(
                $"Unsupported document type/ext: {docEnv.Value.DocumentType}, {docEnv.Value.FileExt}");
        }

        /// <summary>
        /// Loads the document envelope asynchronously and classifies it; errors from the load
        /// propagate unchanged to the caller.
        /// </summary>
        private async Task<AnalysisModelType> DetectAnalysisModelTypeAsync(string documentId, IExecuteSession exeSession)
        {
            var docEnv = await exeSession.GetAsync<Document>(documentId);
            return DetectAnalysisModelType(docEnv);
        }

        /// <summary>
        /// Each named kind resolves its analyzer from the scoped provider as an IDataAnalyzer; the
        /// default case covers only values outside the four members, such as a cast integer.
        /// </summary>
        private IDataAnalyzer ChooseDataAnalyzer(AnalysisModelType modelType)
        {
            switch (modelType)
            {
                case AnalysisModelType.AnalyticModel:
                {
                    return _scopedServices.GetRequiredService<IModelXAnalyzer>();
                }
                case AnalysisModelType.COT:
                {
                    return _scopedServices.GetRequiredService<ICOTAnalyzer>();
                }
                case AnalysisModelType.PushDataset:
                {
                    return _scopedServices.GetRequiredService<IPushDatasetAnalyzer>();
                }
                case AnalysisModelType.StreamDataset:
                {
                    return _scopedServices.GetRequiredService<IStreamDatasetAnalyzer>();
                }
                default:
                    throw new InvalidOperationException($"Unsupported model type enum: {modelType}");
            }
        }

        /// <summary>
        /// Collects ids of references whose resource type is "dataset" or "smdsc": from the draft's
        /// reference list when the id names a draft, otherwise from stored references of the
        /// dashboard's current id and version. Each id is then loaded in an execute session opened
        /// for the current user. Ids that do not resolve are skipped, and the rest are described
        /// through the analyzer for their kind, keeping reference order.
        /// </summary>
        private async Task<IEnumerable<dynamic>> GetReferencedDatasetsAsync(string dashboardId,
            IDocumentDraftService documentDraftService,
            IStorageSession session,
            ICOTAnalyzer cotAnalyzer,
            IStreamDatasetAnalyzer streamDatasetAnalyzer,
            IPushDatasetAnalyzer pushDatasetAnalyzer)
        {
            List<string> datasetRefs = new List<string>();
            if (DocumentDraft.IsDraft(dashboardId, out string draftId))
            {
                // Item3 of the draft info holds its references, and a null list is treated as a
                // missing draft.
                var refs = documentDraftService.GetDraftInfoById(draftId).Item3;
                if (refs == null)
                {
                    throw new EntityNotFoundException<DocumentDraft>(draftId);
                }

                datasetRefs = refs
                    .Where(docRef => docRef.ResourceType == "dataset" || docRef.ResourceType== "smdsc")
                    .Select(docRef => docRef.RefId)
                    .ToList();
            }
            else
            {
                var docEnv = session.Get<Document>(dashboardId);

                // Matching DocumentVersion as well means references recorded for other versions of
                // the dashboard are ignored.
                datasetRefs = session.Query<DocumentReference>()
                    .Where(docRef => docRef.Value.DocumentId == docEnv.Id
                                     && docRef.Value.DocumentVersion == docEnv.Version
                                     && (docRef.Value.ResourceType == "dataset" 
                                         || docRef.Value.ResourceType== "smdsc"))
                    .Select(docRef => docRef.Value.RefId)
                    .ToList();
            }

            List<dynamic> result = new List<dynamic>();
            // The execute session stays open across the awaited analyzer calls and is disposed
            // once every reference is processed.
            using (var executeSession = session.SessionFactory.OpenExecuteSession(session.CurrentUser))
            {
                for (int i = 0; i < datasetRefs.Count; i++)
                {
                    var refId = datasetRefs[i];
                    // When Fetch returns null, the reference is skipped rather than failing the
                    // whole listing.
                    var datasetEnv = executeSession.Fetch<Document>(refId);
                    if (datasetEnv == null)
                    {
                        continue;
                    }

                    // An unrecognised type and extension pair throws here, and GetDatasets turns
                    // that into 500.
                    var modelType = DetectAnalysisModelType(datasetEnv);
                    switch (modelType)
                    {
                        case AnalysisModelType.AnalyticModel:
                        {
                            // The model kind is parsed from the document's Meta string. Only the
                            // value "CacheMode" under ANALYSIS_MODEL_TYPE gives CacheMode, and a
                            // missing key or any other value gives DirectQuery. Created is filled
                            // from Modified.
                            var analysisModelType =
                                ExtractMetaKeyValue(datasetEnv.Value.Meta, "ANALYSIS_MODEL_TYPE") ==
                                "CacheMode"
                                    ? ModelType.CacheMode
                                    : ModelType.DirectQuery;
                            result.Add(new
                            {
                                Id = datasetEnv.Id,
                                Name = datasetEnv.Value.Title,
                                Type = "smdsc",
                                Created = datasetEnv.Modified,
                                Modified = datasetEnv.Modified,
                                CanRead = true,
                                AnalyticModelModelType = analysisModelType
                            });
                            break;
                        }
                        case AnalysisModelType.COT:
                        {
                            // COT, push and stream entries take their id, title and dates from the
                            // analyzer rather than the envelope; push and stream use LastUpdated
                            // for both Created and Modified.
                            var entryMeta = await cotAnalyzer.GetEntryMeta(refId);
                            result.Add(new
                            {
                                Id = entryMeta.DatasetDocumentId,
                                Name = entryMeta.DatasetDocumentTitle,
                                Type = "dataset",
                                Created = entryMeta.Created,
                                Modified = entryMeta.LastUpdated,
                                CanRead = true,
                            });
                            break;
                        }
                        case AnalysisModelType.PushDataset:
                        {
                            var pushDataset = await pushDatasetAnalyzer.GetPushDataset(refId);
                            result.Add(new
                            {
                                Id = pushDataset.DatasetDocumentId,
                                Name = pushDataset.DatasetDocumentTitle,
                                Type = "pdst",
                                Created = pushDataset.LastUpdated,
                                Modified = pushDataset.LastUpdated,
                                CanRead = true,
                            });
                            break;
                        }
                        case AnalysisModelType.StreamDataset:
                        {
                            var streamingDataset = await streamDatasetAnalyzer.GetStreamingDataset(refId);
                            result.Add(new
                            {
                                Id = streamingDataset.DatasetDocumentId,
                                Name = streamingDataset.DatasetDocumentTitle,
                                Type = "sdst",
                                Created = streamingDataset.LastUpdated,
                                Modified = streamingDataset.LastUpdated,
                                CanRead = true,
                            });
                            break;
                        }
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Lists everything the four analyzers expose, awaiting them one after another, and joins
        /// COT datasets, analytic models, streaming datasets and push datasets in that order. Each
        /// list is materialised with ToArray before the next call, so enumerating the returned
        /// Concat chain makes no further analyzer calls. Concat&lt;object&gt; is needed because
        /// each projection is a different anonymous type.
        /// </summary>
        private async Task<IEnumerable<dynamic>> GetAllDatasetsAsync(
            ICOTAnalyzer cotAnalyzer,
            IStreamDatasetAnalyzer streamDatasetAnalyzer,
            IPushDatasetAnalyzer pushDatasetAnalyzer,
            IModelXAnalyzer analyticModelAnalyzer)
        {
            var entries = await cotAnalyzer.ListEntries();
            var cotEntries = entries
                .Select(e =>
                {
                    bool getCanRead = e.CanRead;
                    int? getDatasetErrorCode = null;
                    // For unreadable entries an error code is derived. A status numerically below
                    // Deleted gives 200301, and Deleted gives 200302. Otherwise a LastErrorCode of
                    // -1 or above 0, or non-empty LastErrorData, gives 200302. Example: a status
                    // after Deleted with LastErrorCode 0 and no error data leaves the code null
                    // while CanRead is false. Readable entries never get a code.
                    if (!getCanRead)
                    {
                        if((int)e.EntryStatus< (int)COTEntryStatus.Deleted)
                            getDatasetErrorCode = 200301;
                        else if(e.EntryStatus == COTEntryStatus.Deleted)
                            getDatasetErrorCode = 200302;
                        else if(e.LastErrorCode == -1)
                            getDatasetErrorCode = 200302;
                        else if (e.LastErrorCode > 0)
                            getDatasetErrorCode = 200302;
                        else if(!string.IsNullOrEmpty(e.LastErrorData))
                            getDatasetErrorCode = 200302;
                    }
                    return new
                    {
                        Id = e.DatasetDocumentId,
                        Name = e.DatasetDocumentTitle,
                        Type = "dataset",
                        Created = e.Created,
                        Modified = e.LastUpdated,
                        CanRead = getCanRead,
                        DatasetErrorCode = getDatasetErrorCode
                    };
                })
                .ToArray();

            //SERV-2598 获取分析模块的信息，目前仅仅是获取了是Cache还是DQ
            var analyticModelCollection = await analyticModelAnalyzer.ListModels();
            // Here the model kind comes directly from ModelType, unlike the referenced path, which
            // parses it from document meta; Created repeats LastUpdated.
            var analyticModels = analyticModelCollection
                .Select(e => new
                {
                    Id = e.DocumentId,
                    Name = e.DocumentTitle,
                    Type = "smdsc",
                    Created = e.LastUpdated,
                    Modified = e.LastUpdated,
                    CanRead = true,
                    AnalyticModelModelType = e.ModelType
                })
                .ToArray();
            
            // Streaming and push entries share one shape, with CanRead fixed to true and no error
            // code.
            var streamDatasetEntries = await streamDatasetAnalyzer.ListStreamingDatasets();
            var streamDatasets = streamDatasetEntries
                .Select(e => new
                {
                    Id = e.DatasetDocumentId,
                    Name = e.DatasetDocumentTitle,
                    Type = "sdst",
                    Created = e.LastUpdated,
                    Modified = e.LastUpdated,
                    CanRead = true,
                })
                .ToArray();

            var pushDatasetEntries = await pushDatasetAnalyzer.ListPushDatasets();
            var pushDatasets = pushDatasetEntries
                .Select(e => new
                {
                    Id = e.DatasetDocumentId,
                    Name = e.DatasetDocumentTitle,
                    Type = "pdst",
                    Created = e.LastUpdated,
                    Modified = e.LastUpdated,
                    CanRead = true,
                })
                .ToArray();

            return cotEntries
                .Concat<object>(analyticModels)
                .Concat(streamDatasets)
                .Concat(pushDatasets);
        }

        /// <summary>
        /// Reads a value from a "key=value;key=value" string. The first segment starting with the
        /// key followed by '=' wins, and the second non-empty piece after splitting that segment on
        /// '=' is returned. Example: "A=1;ANALYSIS_MODEL_TYPE=CacheMode" with key
        /// ANALYSIS_MODEL_TYPE gives "CacheMode", and "K=a=b" with key K gives "a". Null meta or a
        /// missing key gives null.
        /// </summary>
        internal static string ExtractMetaKeyValue(string meta, string key)
        {
            return (meta ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault(seg => seg.StartsWith(key + "="))
                ?.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)?[1];
        }

    }
}
