/*
 * Exposes HTTP endpoints that queue COT refresh tasks for datasets, let a client wait on such a
 * task, run dataset queries, convert between view and data models, download a dataset document
 * with its artifacts, and build a theme CSS url. The three refresh endpoints follow one path:
 * validate the id, check AccessData permission, fetch the document, return early when it has no
 * index or no COT worker is available, build an audit callback, then call RunCotTaskInWorkerAsync
 * and return its task id. WaitCotTaskAsync is the follow-up call that takes that task id. The
 * download endpoint hands its streams to the response for disposal, because the file result is
 * written after the action returns.
 */
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Data.Common;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Dataset.Helper;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Dataset;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        /// <summary>
        /// Refreshes one dataset for a tenant given by role. Role must be non-empty, but it is
        /// matched against tenant ids only when the dataset is multi-tenant; otherwise its value is
        /// not used.
        /// </summary>
        [HttpPost("refreshCot/{documentId}/{role}")]
        public async Task<IActionResult> RefreshCotForShareAsync(string documentId, string role,
            [FromServices] IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IServiceProvider services,
            [FromServices] IDatasetTaskManager taskMgr,
            [FromServices] ITenantService tenantService,
            [FromServices] IScheduleService scheduleService)
        {
            if (string.IsNullOrEmpty(documentId))
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(documentId));
            }
            if (string.IsNullOrEmpty(role))
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(role));
            }
            // The permission check runs before the fetch, so a caller without AccessData gets
            // error 100018 "Document not found." whether or not the document exists.
            if (!await documentSession.HasPermissionsAsync<Document>(documentId, Operations.AccessData))
            {
                return new ErrorResult(100018, "Document not found.", new Dictionary<string, object>() { { "ids", documentId } });
            }
            var docEnv = await documentSession.FetchAsync<Document>(documentId);
            if (docEnv == null)
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(documentId));
            }
            // Only documents whose DocumentType is exactly "dataset" go on; any other type is
            // reported as an invalid parameter.
            if (docEnv.Value.DocumentType != "dataset")
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(documentId));
            }
            var doc = await documentSession.GetAttachmentContentAsync<Document, DataSetDocument>(docEnv).ConfigureAwait(false);
            var sqlText = doc.Query.CommandText;
            // The Indexed and IsMultiTenant flags come from the Dataset record found under the
            // "DocId" key, not from the attachment read above.
            var datasetExtEnv = await documentSession.ReadCacheOrFetchAsync<Grapecity.Enterprise.Server.Dataset.Dataset>("DocId", documentId);
            if (datasetExtEnv == null)
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(documentId));
            }
            // A dataset without a COT index has nothing to refresh, so this reports success with
            // no taskId; callers must not expect a task id in every success reply.
            if (!datasetExtEnv.Value.Indexed)
            {
                return new JsonResult(new { result = true });
            }
            // The worker check comes before the tenant lookup, so with no worker the reply is
            // 100023 even when the role is not a known tenant.
            if (!await HasCotWorkerAsync(scheduleService).ConfigureAwait(false))
            {
                return new ErrorResult(100023, "No available COT worker.", null);
            }
            TenantBizModel tenant = null;
            // For a single-tenant dataset the tenant stays null and null is passed to the task
            // manager.
            if (datasetExtEnv.Value.IsMultiTenant)
            {
                var tenants = await tenantService.GetTenantsAsync();
                tenant = tenants.FirstOrDefault(t => t.Id == role);
                if (tenant == null)
                {
                    return new ErrorResult(DatasetPluginErrors.InvalidParameterError(role));
                }
            }
            // Builds the audit request record with the default description "Document refreshed
            // successfully"; the SQL text is included in it.
            var (requestInfo, user) = AuditLogImpl.BuildRequestInfoAndUser(HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, "Refresh", documentId, docEnv.Value.Title, "dataset", docEnv.Version.ToString(), sqlText, null, "Document refreshed successfully");
            // Callback handed to the task manager. An empty or null description keeps the default
            // text; a non-empty one overwrites requestInfo.Description, and since requestInfo is
            // captured, that change stays for any later call.
            void audit(string description)
            {
                if (!string.IsNullOrEmpty(description))
                    requestInfo.Description = description;
                AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
            }
            // Unlike RefreshCotAsync, the last argument is fixed to false here, so this endpoint
            // offers no overwrite option.
            var task = await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, documentId, audit, false, tenant, false);
            return new JsonResult(new { result = true, taskId = task.TaskId });
        }

        /// <summary>
        /// Unlike the share endpoint, this reads Indexed from the attachment's DataSetDocument,
        /// does not check the document type and passes no tenant.
        /// </summary>
        [HttpPut("refreshCot/{param?}")]
        public async Task<IActionResult> RefreshCotAsync(string param, [FromServices]IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IServiceProvider services,
            [FromServices] IDatasetTaskManager taskMgr,
            [FromServices] IScheduleService scheduleService,
            [FromQuery] bool? overwrite)
        {
            if (string.IsNullOrEmpty(param))
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(param));
            }
            if (!await documentSession.HasPermissionsAsync<Document>(param, Operations.AccessData))
            {
                return new ErrorResult(100018, "Document not found.", new Dictionary<string, object>() { { "ids", param } });
            }
            var model = await documentSession.FetchAsync<Document>(param);
            if (model == null)
            {
                return new ErrorResult(DatasetPluginErrors.InvalidParameterError(param));
            }
            var dataModel = await documentSession.GetAttachmentContentAsync<Document, DataSetDocument>(model).ConfigureAwait(false);
            // A non-indexed dataset returns success with no taskId, the same as in
            // RefreshCotForShareAsync.
            if (!dataModel.Indexed)
            {
                return new JsonResult(new { result = true });
            }
            if (!await HasCotWorkerAsync(scheduleService).ConfigureAwait(false))
            {
                return new ErrorResult(100023, "No available COT worker.", null);
            }
            var audit = AuditLogImpl.BuildRequestInfoAndUser(HttpContext, correlationContextAccessor.CorrelationContext.CorrelationId, "Refresh", param, model.Value.Title, "dataset", model.Version.ToString(), dataModel.Query.CommandText, null, "Document refreshed successfully");
            var (requestInfo, user) = audit;
            void action(string description)
            {
                if (!string.IsNullOrEmpty(description))
                    requestInfo.Description = description;
                AuditLogImpl.AddDocumentAuditLogSync(auditLogService, requestInfo, user);
            }
            // Gets the same user and audit callback that the queued task receives, and is awaited
            // before the task is queued.
            await CheckDatasourceUsingOrgContextAsync(documentSession, param, user, action);

            // A missing overwrite query value counts as false.
            var forceOverwrite = overwrite.GetValueOrDefault(false);

            var task = await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, param, action, true, null, forceOverwrite);
            return new JsonResult(new { result = true, taskId = task.TaskId });
        }

        /// <summary>
        /// Queues refreshes for many datasets in one request. Per-item failures do not stop the
        /// loop; each outcome is collected into the returned data list.
        /// </summary>
        [HttpPut("batchRefreshCot")]
        public async Task<IActionResult> BatchRefreshCotAsync([FromBody]BatchRefreshModel refreshModel,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] IStorageSession documentSession,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IDatasetTaskManager taskMgr,
            [FromServices] ITenantService tenantService,
            [FromServices] IServiceProvider services,
            [FromServices] IScheduleService scheduleService,
            [FromQuery] bool? overwrite)
        {
            var resultList = new List<BatchRefreshDatasetResultModel>();
            // Only a missing body or an empty id list fails the whole request with result false;
            // past this point the reply always has result true, even if every item failed.
            if (refreshModel == null || refreshModel.refreshDataSetIds == null || refreshModel.refreshDataSetIds.Count == 0)
            {
                return new JsonResult(new { result = false, message = "Invalid parameter." });
            }

            // Items are handled one after another. Example: ids ["a", "", "b"] where "a" is an
            // indexed single-tenant dataset and "b" is not permitted gives a success entry with a
            // task id for "a", 100001 for "" and 100018 for "b".
            foreach (var item in refreshModel.refreshDataSetIds)
            {
                string documentId = item;
                if (string.IsNullOrEmpty(documentId))
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "Invalid parameter."));
                    continue;
                }
                if (!await documentSession.HasPermissionsAsync<Document>(documentId, Operations.AccessData))
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100018, "Document not found."));
                    continue;
                }

                var docEnv = await documentSession.FetchAsync<Document>(documentId);
                if (docEnv == null)
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "Invalid parameter."));
                    continue;
                }

                if (docEnv.Value.DocumentType != "dataset")
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "Invalid parameter."));
                    continue;
                }
                var doc = await documentSession.GetAttachmentContentAsync<Document, DataSetDocument>(docEnv).ConfigureAwait(false);
                var sqlText = doc.Query.CommandText;
                var datasetExtEnv = await documentSession.ReadCacheOrFetchAsync<Grapecity.Enterprise.Server.Dataset.Dataset>("DocId", documentId);
                if (datasetExtEnv == null)
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "Invalid parameter."));
                    continue;
                }
                if (!datasetExtEnv.Value.Indexed)
                {
                    // Here a non-indexed dataset is reported as a failure with code 100001, while
                    // the single-dataset endpoints reply with success.
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "No need Refresh."));
                    continue;
                }
                //检查是否有cot worker可用
                if (!await HasCotWorkerAsync(scheduleService).ConfigureAwait(false))
                {
                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100023, "No available COT worker."));
                    continue;
                }
                //如果cot索引属性是多租户的，要进行租户匹配查看是否数据源有这个租户
                var tenantIds = refreshModel.cotSearchEntryInfos.Where(item => item.datasetId == documentId).Select(item => item.tenantId);
                // When no entries name the dataset, or the dataset is not multi-tenant, the else
                // branch queues one task with no tenant.
                if (tenantIds.Any() && datasetExtEnv.Value.IsMultiTenant)
                {
                    TenantBizModel tenant = null;
                    var tenants = await tenantService.GetTenantsAsync();
                    foreach (var tenantId in tenantIds)
                    {
                        tenant = tenants.FirstOrDefault(t => t.Id == tenantId);
                        // An unknown tenant adds a failure entry and moves to the next tenant id,
                        // so one dataset can have both failed and successful entries.
                        if (tenant == null)
                        {
                            resultList.Add(new BatchRefreshDatasetResultModel(documentId, false, 100001, "Invalid parameter."));
                            continue;
                        }
                        // A separate audit value is built for each queued task.
                        var audit = SaveRefreshAuditLog(correlationContextAccessor, documentId, docEnv, sqlText, auditLogService);
                        var taskInfo = await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, documentId, audit, true, tenant, false);

                        resultList.Add(new BatchRefreshDatasetResultModel(documentId, true, null, null, taskInfo.TaskId));
                    }
                    tenant = null;
                }
                else
                {
                    var audit = SaveRefreshAuditLog(correlationContextAccessor, documentId, docEnv, sqlText, auditLogService);
                    var taskInfo = await taskMgr.RunCotTaskInWorkerAsync(services, documentSession.CurrentUser, documentId, audit, true, null, false);

                    resultList.Add(new BatchRefreshDatasetResultModel(documentId, true, null, null, taskInfo.TaskId));
                }
            }
            return new JsonResult(new { result = true, data = resultList });
        }

        /// <summary>
        /// Blocks until the task finishes, then returns it; an unknown task id gives 400.
        /// </summary>
        [HttpGet("waitCotTask/{taskId}")]
        [ProducesResponseType(typeof(IDatasetTaskInfo), StatusCodes.Status200OK)]
        public async Task<IActionResult> WaitCotTaskAsync(string taskId, [FromServices]IDatasetTaskManager taskMgr)
        {
            var task = taskMgr.FindTask(taskId);
            if (task != null)
            {
                // Waits with CancellationToken.None, so the request stays open until the task ends
                // even if the client disconnects.
                await taskMgr.WaitAsync(taskId, CancellationToken.None);
                // Serializes the task object found before the wait, now read after completion.
                return new JsonResult(task);
            }
            else
                return BadRequest();
        }

        /// <summary>
        /// Absolute route, outside the controller's route prefix.
        /// </summary>
        [HttpPost]
        [Route("/api/dataset/query")]
        public async Task<IActionResult> Data([FromBody] QueryEmbedDatasetModel model,
            [FromServices] IStorageSession docSession,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IActionContextAccessor actionContextAccessor,
            [FromServices] IActionResultExecutor<JsonResult> executor)
        {
            try
            {
                var parameters = model.Parameters;
                // Builds the query parameter from the current user, the dataset and the posted
                // parameters through the helper.
                var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, docSession, model.Dataset, false, parameters, true);
                (IResultProvider result, ResourceCleanUp resourceCleanUp) = datasetManager.QueryData(parameter, null);
                return await GetPreviewData(result, false, resourceCleanUp, actionContextAccessor.ActionContext,
                        executor);
            }
            catch (Exception e)
            {
                // Any failure while building or running the query returns status 500 with the
                // exception object as the body.
                return StatusCode(500, e);
            }
        }

        /// <summary>
        /// Turns a view model into a data model and returns the document carried by the query
        /// parameter after GenerateSqlCommand has run on it.
        /// </summary>
        [HttpPost("dataModel")]
        [ProducesResponseType(typeof(DataSetDocument), StatusCodes.Status200OK)]
        public async Task<IActionResult> DataModel([FromBody] DatasetViewModel viewModel, [FromServices]IStorageSession documentSession, [FromServices]IDatasetManager datasetMgr)
        {
            // A missing body returns 400 before any conversion.
            if (viewModel == null)
            {
                return BadRequest("Invalid dataset.");
            }
            try
            {
                var dataModel = viewModel.ToDataModel();
                var parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession, dataModel, true, null, true);
                datasetMgr.GenerateSqlCommand(parameter);
                return Ok(parameter.DataSetDocument);
            }
            catch (Exception e)
            {
                return StatusCode(500, e);
            }
        }

        /// <summary>
        /// Reverse of DataModel: converts a posted data model to its view model; conversion errors
        /// return status 500 with the exception.
        /// </summary>
        [HttpPost("viewModel")]
        [ProducesResponseType(typeof(DatasetViewModel), StatusCodes.Status200OK)]
        public IActionResult ViewModel([FromBody] DataSetDocument dataModel)
        {
            try
            {
                var viewModel = dataModel.ToViewMoel();
                return Ok(viewModel);
            }
            catch (Exception e)
            {
                return StatusCode(500, e);
            }
        }

        /// <summary>
        /// Returns the dataset document as an octet-stream file whose text comes from
        /// DownloadHelper, and writes a download audit log.
        /// </summary>
        [HttpGet("download/{param?}")]
        [ProducesResponseType(typeof(FileContentResult), StatusCodes.Status200OK)]
        public async Task<ActionResult> DownloadAsync(string param,
            [FromServices] IStorageSession documentSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            try
            {
                var document = await documentSession.GetAsync<Document>(param);

                if (document == null)
                {
                    return NotFound(new { Detail = $"Document with id <{param}> was not found!" });
                }
                // The attachment stream is kept open and handed to the response for disposal
                // below.
                var attachment = await documentSession.GetAttachmentContentAsync<Document>(document);
                var updateAttachment = new MemoryStream();//此处不能使用using，文件会在ok前被释放，报错
                var writer = new StreamWriter(updateAttachment);
                // The download body is the text returned by GetDataSetDownloadArtifactsAsync for
                // the attachment, not the raw attachment bytes.
                writer.Write(await DownloadHelper.GetDataSetDownloadArtifactsAsync(documentSession, attachment));
                await writer.FlushAsync();
                // Rewinds after the flush so the file result streams from the first byte.
                updateAttachment.Position = 0;
                //需要响应结束后释放　不能使用using
                Response.RegisterForDispose(attachment);
                Response.RegisterForDispose(updateAttachment);
                Response.RegisterForDispose(writer);
                // Audit logging is wrapped so that any failure in it is swallowed and the download
                // still goes ahead.
                try
                {
                    var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
                    // Throws if the connection has no local address; that is caught by the
                    // surrounding empty catch and the audit entry is skipped.
                    var serverIP = HttpContext.Connection.LocalIpAddress.ToString();
                    var userInfo = HttpContext.User;
                    // Client IP, device and source come from request headers, not from the
                    // connection; a missing header leaves an empty value.
                    this.Request.Headers.TryGetValue("RemoteIpAddress", out var clientIP);
                    this.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
                    this.Request.Headers.TryGetValue("RequestSource", out var requestSource);
                    RequestInfo requestInfo = new RequestInfo
                    {
                        RequestID = requestID,
                        ActionType = "Download",
                        RequestDevice = requestDevice,
                        RequestSource = requestSource,
                        DocumentId = document.Id,
                        DocumentName = document.Value.Title,
                        DocumentType = document.Value.DocumentType,
                        DocumentVersion = document.Version.ToString(),
                        ClientIP = clientIP,
                        ServerIP = serverIP,
                        Link = Request.Path.Value,
                        Description = "Document downloaded successfully"
                    };
                    auditLogService.AddRequestLog(requestInfo, userInfo);
                }
                catch
                {
                   
                }
                // File name is the title, or the id when the title is null, plus the extension
                // with leading dots trimmed. Example: title "sales" with FileExt ".csv" gives
                // "sales.csv"; an empty extension gives "sales." with a trailing dot.
                string fileName = document.Value?.Title ?? param;
                string ext = document.Value?.FileExt ?? string.Empty;
                return File(updateAttachment, "application/octet-stream", fileName + "." + ext.TrimStart('.'));
            }
            catch (EntityNotFoundException err)
            {
                // A missing document or referenced document gives 400 with code
                // docOrRefDocNotFound and the missing entity id.
                return BadRequest(new { message = "Document or ref document not found", error = err.ToString(), code = "docOrRefDocNotFound", data = new Dictionary<string, string> { { "id", err.EntityId } } });
            }
            catch (Exception err)
            {
                // Any other failure gives 400 with the message and the full exception text.
                return BadRequest(new { message = err.Message, error = err.ToString() });
            }
        }

        [HttpGet("/api/dataset/getcssurl")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        public string GetCssUrl([FromQuery] string cssName, [FromQuery] string theme, [FromServices]ICustomThemeService themeService)
        {
            // Passes the plugin assembly version and the area name "data" along with the css name
            // and theme to build the url.
            return themeService.GenerateThemeFilesUrl(cssName, theme, _pluginAssemblyVersion, "data");
        }
    }
}
