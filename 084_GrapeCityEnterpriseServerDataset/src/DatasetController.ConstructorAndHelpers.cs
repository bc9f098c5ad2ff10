using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Dataset.Migration;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.CotManager.Internal;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using IdentityModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.CSharp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Npgsql;
using Grapecity.Enterprise.Server.Dataset.Model;
using QueryType = GrapeCity.Enterprise.Data.Abstraction.QueryType;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        public DatasetController(
            [FromServices] GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IModelDraftStorage modelDraftStorage,
            [FromServices] GrapeCity.Enterprise.Server.Semantic.Migration.IModelEditorApi modelEditorApi,
            IConfiguration configuration,
            IHttpLoopback2 httpLoopback2) : base(configuration, httpLoopback2)
        {
            _modelDraftStorage = modelDraftStorage;
            _modelEditorApi = modelEditorApi;
        }

        #region Public Api 

        #region js

        [HttpGet("/api/dataset/getjsasseturlprefix")]
        [ProducesResponseType(200, Type = typeof(string))]
        public string GetJsAssetUrlPrefix()
        {
            return $"/api/PluginAssets/data-{_pluginAssemblyVersion}";
        }

        [HttpGet("licenseinfo")]
        public IActionResult LicenseInfo(
         [FromServices] ILicenseService licenseService)
        {
            return Ok(new { Plugins = (int)licenseService.GetLicensedPlugins() });
        }

        [HttpGet]
        [Route("/api/models/download/{param?}")]
        [ProducesResponseType(200, Type = typeof(FileContentResult))]
        public async Task<ActionResult> DownloadModel(
            string param,
            [FromServices] IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ILogger<DatasetController> logger,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            try
            {
                var doc = await documentSession.GetAsync<Document>(param);
                if (doc == null)
                {
                    return NotFound(new { Message = "Document with id <" + param + "> was not found!" });
                }
                var attachment = new MemoryStream();
                await DownloadHelper.GetModelDownloadWithPatchAsync(documentSession, doc, attachment);

                attachment.Position = 0;
                Response.RegisterForDispose(attachment);

                try
                {
                    var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
                    var serverIP = HttpContext.Connection.LocalIpAddress.ToString();
                    var userInfo = HttpContext.User;
                    Request.Headers.TryGetValue("RemoteIpAddress", out StringValues clientIP);
                    Request.Headers.TryGetValue("RequestDevice", out StringValues requestDevice);
                    Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
                    var requestInfo = new RequestInfo
                    {
                        RequestID = requestID,
                        ActionType = "Download",
                        RequestDevice = requestDevice,
                        RequestSource = requestSource,
                        DocumentId = doc.Id,
                        DocumentName = doc.Value.Title,
                        DocumentType = doc.Value.DocumentType,
                        DocumentVersion = doc.Version.ToString(),
                        ClientIP = clientIP,
                        ServerIP = serverIP,
                        Link = Request.Path.Value,
                        Description = "Document downloaded successfully"
                    };
                    auditLogService.AddRequestLog(requestInfo, userInfo);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Fail to write log in auditLogService.");
                }
                string fileName = doc.Value?.Title ?? param;
                string ext = doc.Value?.FileExt ?? string.Empty;
                return File(attachment, "application/octet-stream", fileName.Trim() + "." + ext.TrimStart('.'));
            }
            catch (GrapeCity.Enterprise.Storage.Facade.Exceptions.EntityNotFoundException err)
            {
                return BadRequest(new
                {
                    Message = "Document or ref document not found",
                    Detail = err.ToString(),
                    ErrorCode = "docOrRefDocNotFound",
                    Context = new Dictionary<string, string> { { "id", err.EntityId } }
                });
            }
            catch (Exception err)
            {
                return BadRequest(new { Message = err.Message, Detail = err.ToString() });
            }
        }

        #endregion

        #region Cot

        [HttpGet("cached-datasets")]
        public async Task<ActionResult> ListCOTs(
            [FromServices] ICOTAnalyzer cotAnalyzer)
        {
            var list = await cotAnalyzer.ListEntries();
            var result = list.Select(entry => new
            {
                entry.DatasetDocumentId,
                entry.DatasetDocumentTitle,
                entry.CanRead,
                entry.RowCount,
                entry.LastUpdated
            }).ToList();

            return Json(result);
        }

        // Another version's list of COTs over SQL nodes (SqlNode, IExecuteSession.CreateQuery,
        // ITenantService.TenantId), which this version does not have: kept out of the build.
#if SQL_NODE_COTS
        [HttpGet("cots")]
        public async Task<ActionResult> ListCOTs(
            [FromServices] IExecuteSession session,
            [FromServices] ITenantService tenantService)
        {
            var order = (string tag) => tag switch
            {
                "during" => 1,
                "about to start" => 2,
                "will start" => 3,
                "passed" => 4,
                _ => 100
            };
            var nodes = await session
                .CreateQuery<SqlNode>()
                .Where(node => node.TenantId == tenantService.TenantId && node.Type == SqlNodeTypes.COT)
                .OrderByDescending(node => node.CreationTime)
                .SelectAsync(node => new
                {
                    node.CreationTime,
                    node.UserId,
                    node.DocumentId,
                    node.COT,
                    node.Description,
                    WorkerIds = node.Workers.Select(worker => worker.WorkerId)
                });

            var result = nodes?.Select(node => new
            {
                node.CreationTime,
                node.UserId,
                node.DocumentId,
                node.COT.Name,
                node.COT.Owner,
                node.COT.Start,
                node.COT.Expired,
                node.COT.Ttl,
                Status = node.COT.Status2(),
                node.WorkerIds
            }).OrderBy(x =>
            {
                return order(x.Status);
            }).ThenBy(x => x.Status);

            return Ok(result);
        }
#endif

        [HttpPost("/api/cot/cudsql")]
        public async Task<ActionResult> ExecuteCotWorkerSQL(
            [FromBody] CopyBinaryViewModel payload,
            [FromServices] ILoggerFactory loggerFactory,
            [FromServices] IMonetDbClusterClient monetDbClusterClient)
        {
            var retry = 0;
            var executed = false;
            while (retry++ < payload.MaxRetry)
            {
                try
                {
                    await monetDbClusterClient.RunDDLCommandAsync(payload.SQL, payload.DbInfo.Convert(), true, HttpContext.RequestAborted);
                    executed = true;
                    break;
                }
                catch (Exception ex) when (ex.InnerException is NpgsqlException pgException && pgException.SqlState == "XXSEM")
                {
                    await Task.Delay(200); //重试
                }
                catch (Exception ex)
                {
                    loggerFactory.CreateLogger<DatasetController>().LogError(ex, "execute monetDB query failed");
                    throw;
                }
            }

            if (!executed)
            {
                throw new InvalidOperationException("execute monetDB query failed: the command was not executed within the retry limit.");
            }

            return Ok();
        }

        #endregion

        #region AddStreammingSpreadsheetDatasource

        private static async Task<DatasetViewModel> GetStreamingDatasetDetailAsync(string param, IStorageSession documentSession)
        {
            var dataModel = await documentSession.GetAttachmentContentAsync<Document, StreamingDatasetModel>(param);

            var streamingDatasetColumns = dataModel.Columns.Select(item => new FieldViewModel
            {
                Column = item.Name,
                DataType = item.Type
            }).ToList();

            var resultDatasetViewModel = new DatasetViewModel()
            {
                Fields = streamingDatasetColumns,
            };

            return resultDatasetViewModel;
        }

        #endregion

        #region AddPushWorkbookDatasource

        private static async Task<DatasetViewModel> GetPushDatasetDetailAsync(string param, IStorageSession documentSession)
        {
            var dataModel = await documentSession.GetAttachmentContentAsync<Document, PushDatasetModel>(param);

            var pushDatasetColumns = dataModel.Columns.Select(item => new FieldViewModel
            {
                Column = item.Name,
                DataType = item.Type
            }).ToList();

            var resultDatasetViewModel = new DatasetViewModel()
            {
                Fields = pushDatasetColumns,
            };
            return resultDatasetViewModel;
        }
        #endregion  AddPushWorkbookDatasource

        private static async Task<DatasetViewModel> GetNormalDatasetDetailAsync(string param, IStorageSession documentSession)
        {
            var dataModel = await documentSession.ReadCacheOrFetchAsync<Grapecity.Enterprise.Server.Dataset.Dataset>("DocId", param);

            object baseDoc = await documentSession.GetAttachmentContentAsync<Document, DataSetDocument>(param);

            if (baseDoc == null)
                throw new Exception("dataset detail: can not find dataset Id");
            DatasetViewModel baseDatasetresultDatasetViewModel = null;

            if (baseDoc is StreamingDatasetModel streambaseDoc)
            {
                baseDatasetresultDatasetViewModel = await GetStreamingDatasetDetailAsync(param, documentSession);
                return baseDatasetresultDatasetViewModel;
            }

            if (baseDoc is PushDatasetModel pushbaseDoc)
            {
                baseDatasetresultDatasetViewModel = await GetPushDatasetDetailAsync(param, documentSession);
                return baseDatasetresultDatasetViewModel;
            }
            return ((DataSetDocument)baseDoc).ToViewMoel();
        }

        private static async Task<IActionResult> GetPreviewData(IResultProvider result, bool executeImmediately, ResourceCleanUp resourceCleanUp, ActionContext actionContext, IActionResultExecutor<JsonResult> executor)
        {
            IResultProvider formattedResult = result.FormatData(new BelrovanPreviewDataFormatterConfig());

            List<ColDefinition> fields = new List<ColDefinition>();
            ValueTuple<string, Type>[] cols = formattedResult.GetColumns();
            foreach (ValueTuple<string, Type> c in cols)
            {
                string ColumnName = c.Item1;
                Type DataType = c.Item2;
                fields.Add(new ColDefinition
                {
                    Name = ColumnName,
                });
            }

            // 立即执行
            if (executeImmediately)
            {
                var data = formattedResult.GetRows().ToList();
                resourceCleanUp?.Release();
                return new JsonResult(new { header = fields, rows = data }, JsonHelper.DataPreviewJsonSerializerSettings);
            }
            var data2 = new RowCollectionEnumerable(formattedResult.GetRows(), resourceCleanUp);
            try
            {
                await executor.ExecuteAsync(actionContext, new JsonResult(new { header = fields, rows = data2 }, JsonHelper.DataPreviewJsonSerializerSettings));

                return new EmptyResult();
            }
            catch (FormatException)
            {
                return new ErrorResult(DatasetPluginErrors.CanNotConvertError());
            }
            catch (NullReferenceException)
            {
                return new ErrorResult(DatasetPluginErrors.CanNotConvertError());
            }
        }

        #region parameter

        private static object GetParamValue(KeyValuePair<string, string> param, DatasetParameterValue paramValue, out Type paramType)
        {
            object targetValue = null;
            paramType = null;
            if (paramValue.Value != null)
            {
                if (paramValue.Value.Count == 1)
                {
                    var value = paramValue.Value[0];
                    DateTimeEx timeValue = value as DateTimeEx;
                    if (timeValue != null)
                    {
                        if (string.Equals(param.Value, "datetime", StringComparison.OrdinalIgnoreCase))
                        {
                            targetValue = timeValue.DateValue;
                            paramType = timeValue.DateValue.GetType();
                        }
                        else if (string.Equals(param.Value, "date", StringComparison.OrdinalIgnoreCase))
                        {
                            targetValue = timeValue.DateValue.Date;
                            paramType = timeValue.DateValue.GetType();
                        }
                        else
                        {
                            targetValue = timeValue.StrValue;
                            paramType = timeValue.StrValue.GetType();
                        }
                    }
                    else
                    {
                        targetValue = value;
                        if (value != null)
                            paramType = value.GetType();
                        else
                            paramType = GetDefaultType(param.Value);
                    }
                }
                else if (paramValue.Value.Count > 1)
                {
                    object[] values = paramValue.Value.Select(v =>
                    {
                        DateTimeEx timeValue = v as DateTimeEx;
                        if (timeValue != null)
                        {
                            if (string.Equals(param.Value, "datetime", StringComparison.OrdinalIgnoreCase))
                            {
                                return timeValue.DateValue;
                            }

                            if (string.Equals(param.Value, "date", StringComparison.OrdinalIgnoreCase))
                            {
                                return timeValue.DateValue.Date;
                            }

                            return timeValue.StrValue;
                        }
                        else
                        {
                            return v;
                        }
                    }).ToArray();
                    targetValue = values;
                    paramType = values[0].GetType();
                }
            }

            return targetValue;
        }

        private static Type GetDefaultType(string typeName)
        {
            switch (typeName?.ToLower())
            {
                case "integer":
                    return typeof(Int32);
                case "float":
                    return typeof(float);
                case "string":
                case "guid":
                    return typeof(string);
                case "datetime":
                case "date":
                    return typeof(DateTime);
                case "boolean":
                    return typeof(bool);
                default:
                    return typeof(object);
            }
        }
        /// <summary>
        /// 参数combine。
        /// </summary>
        private static List<ValueTuple<string, object, Type, string>> CombineParameterValue(List<DataSetQueryValue> queryParameters, Dictionary<string, string> parameters,
            List<DatasetParameterValue> parameterValues, QueryType queryType)
        {
            List<ValueTuple<string, object, Type, string>> calculatedParameters = new List<ValueTuple<string, object, Type, string>>();

            if (queryType == QueryType.Text)
            {
                if (queryParameters != null)
                {
                    foreach (var queryParam in queryParameters)
                    {
                        var param = parameters.FirstOrDefault(p => string.Equals(p.Key, queryParam.ParameterIdentifier, StringComparison.OrdinalIgnoreCase));
                        var paramValue = parameterValues.FirstOrDefault(s => SqlGeneratorConstants.IdentifierComparer.Equals(s.Name, queryParam.ParameterIdentifier));

                        if (string.IsNullOrEmpty(param.Key) || paramValue == null)
                        {
                            var context = new Dictionary<string, string> { { "parameterName", queryParam.ParameterName } };
                            throw new DatasetPluginException("err_20009", "Invalid parameter value", context);
                        }

                        string name = paramValue.Name;
                        Type paramType = null;
                        object targetValue = GetParamValue(param, paramValue, out paramType);
                        if (targetValue != null)
                        {
                            calculatedParameters.Add((name, targetValue, paramType, queryParam.TargetType));
                        }
                    }
                }
            }
            else
            {
                if (parameterValues != null)
                {
                    calculatedParameters = new List<ValueTuple<string, object, Type, string>>();
                    foreach (var paramValue in parameterValues)
                    {
                        var param = parameters.FirstOrDefault(p => string.Equals(p.Key, paramValue.Name, StringComparison.OrdinalIgnoreCase));
                        if (string.IsNullOrEmpty(param.Key) || paramValue == null)
                        {
                            var context = new Dictionary<string, string> { { "parameterName", paramValue.Name } };
                            throw new DatasetPluginException("err_20009", "Invalid parameter value", context);
                        }

                        string name = paramValue.Name;
                        Type paramType = null;
                        object targetValue = GetParamValue(param, paramValue, out paramType);
                        if (targetValue != null)
                        {
                            calculatedParameters.Add((name, targetValue, paramType, param.Value));
                        }
                    }
                }
            }

            return calculatedParameters;
        }
        #endregion

        private static async Task CheckDatasourceUsingOrgContextAsync(IStorageSession documentSession, string param, ClaimsPrincipal user, Action<string> audit)
        {
            var dataSet = await documentSession.ReadCacheOrFetchAsync<Grapecity.Enterprise.Server.Dataset.Dataset>("DocId", param);
            if (dataSet == null)
            {
                throw new InvalidOperationException("Dataset not found. the document Id is" + param + ".");
            }
            var connectionStringsUsedOrgContextNames = dataSet.Value.TenantContextProperties;
            if (!string.IsNullOrEmpty(connectionStringsUsedOrgContextNames))
            {
                foreach (var tenantProperty in connectionStringsUsedOrgContextNames.Split(";"))
                {
                    var claimType = "tenant$" + tenantProperty;
                    if (!user.Claims.Any(c => c.Type.Equals(claimType, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        audit?.Invoke("Document refreshed failed.");
                        var context = new Dictionary<string, string> { { "propertyName", tenantProperty } };
                        throw new DatasetPluginException("err_400001", $"User claim '{claimType}' does not exist.", context);
                    }
                }
            }
        }

        private static async Task<bool> HasCotWorkerAsync(IScheduleService scheduleService)
        {
            try
            {
                var workerInfos = await scheduleService.QueryOneTypeWorker("cot");
                return workerInfos != null && workerInfos.Length > 0;
            }
            catch
            {
                //只是判断是否含有cot worker
                return false;
            }
        }

        private Action<string> SaveRefreshAuditLog(ICorrelationContextAccessor correlationContextAccessor, string documentId,
            Envelope<Document> docEnv, string auditLogCommandText, IAuditLogService auditLogService)
        {
            var (requestInfo, user) = AuditLogImpl.BuildRequestInfoAndUser(
                HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId,
                "Refresh", documentId, docEnv.Value.Title,
                "dataset", docEnv.Version.ToString(), auditLogCommandText, null, "Document refreshed successfully");

            // 注册日志事务.
            Action<string> audit = description =>
            {
                if (!string.IsNullOrEmpty(description))
                {
                    requestInfo.Description = description;
                }
                AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
            };
            return audit;
        }

        #region semantic

        [HttpGet]
        [Route("/api/semantic")]
        public async Task<IActionResult> AddSemanticDataSource(
            [FromServices] IConfiguration config,
            [FromServices] ISupportLanguageService supportLanguageService)
        {
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];
            return View("AddSemanticDataSource");
        }

        #endregion

        #endregion
    }
}
