/*
 * Exposes two POST endpoints that export a report by sending a render job to a worker and
 * returning URLs from which the client fetches the result. Both endpoints load the report
 * document, build a worker job description, prepare an audit-log callback and, when caching
 * applies, derive a cache key. They then hand all of this to ExportImpl. ExportImpl serves a
 * cached result if one exists. Otherwise it runs the job, logs the audit entry on success, and
 * either stores the output in the distributed cache or returns the worker's own result URLs. The
 * template endpoint first merges the request's settings into a stored export-setting template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using Grapecity.Enterprise.LongRunningTask;
using Grapecity.Enterprise.Reporting.Plugin.Collections;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Belrovan.Server.Controllers;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using System.Net;
using System.Text.Json;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    /// <summary>
    /// This controller is in charge of exporting reports in each supported format.
    /// </summary>
    [Route("api/reporting/export")]
    public class ExportController: Controller
    {
        private readonly ILogger<ExportController> _logger;

        /// <summary>
        /// Creates a new ExportController
        /// </summary>
        /// <param name="logger">The injected logger.</param>
        public ExportController(ILogger<ExportController> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Sends a report for export generation to the worker.
        /// </summary>
        [HttpPost("{reportId}/{extensionName?}")]
        public async Task<IActionResult> Export(
            [FromBody] ReportingPayloads.Worker.Payloads.Export.ExportPayload payload,
            [FromServices] IWorkerJobService workerJobService,
            [FromServices] IConfiguration settings,
            [FromServices] IMemoryCache memoryCache,
            [FromServices] IStorageSession storageSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] ILocalStoreService _storeService,
            [FromServices] IFennetixDistributedCacheService cacheService,
            [FromServices] IUserFunctionService userFunctionService,
            string reportId,
            string extensionName
        )
        {
            // Any failure to load the document ends the request with BadRequest before a worker
            // job is created. The short reason is logged at error level and the full exception at
            // debug level.
            Document reportDocument;
            try
            {
                reportDocument = DocumentHelper.GetAvailableDocumentById(storageSession, _storeService, reportId);
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to export of report {0}. Reason: {1}", reportId, ex.Message);
                _logger.LogDebug("Reason (extended): {0}", ex);
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(ex.Message, ex)));
            }

            // JobId is left empty for the job service to fill in. The Uri is the worker's export
            // route, and its last segment is the optional extension from the route. The payload is
            // the serialized request after CustomContentImpl has processed it with the caller's
            // Authorization header and the user-function service.
            var workerJobDescription = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = reportDocument?.Title,
                DocumentType = reportDocument?.DocumentType,
                ContentType = "application/json",
                WorkerRequirements = "rpt$render",
                Uri = $"/api/export/{reportId}/{extensionName}",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, GetAuthToken(Request), System.Text.Json.JsonSerializer.Serialize(payload), userFunctionService),
                JobCreator = storageSession.CurrentUser.FriendlyName
            };

            // The audit entry is deferred as a delegate because ExportImpl calls it only after the
            // worker reports a successful result. Cache hits and failures therefore write no audit
            // entry.
            Action addDocumentAuditLog = () =>
            {
                var exportTypeMessage = string.Empty;
                // The route extension takes precedence and the payload's ExportFormat is the
                // fallback. For example, a null extension with ExportFormat "pdf" gives the
                // message "Report exported successfully. Extension name is PDF". When both are
                // empty the suffix is omitted.
                var type = extensionName ?? payload?.ExportFormat;
                if (!string.IsNullOrEmpty(type))
                {
                    exportTypeMessage = $". Extension name is {(extensionName ?? payload?.ExportFormat).ToUpper()}";
                }

                var message = $"Report exported successfully{exportTypeMessage}";
                DocumentAuditLogImpl.AddDocumentAuditLog(
                    storageSession,
                    auditLogService,
                    HttpContext,
                    reportId,
                    correlationContextAccessor.CorrelationContext.CorrelationId,
                    "Export",
                    DocumentAuditLogImpl.GenerateParameterString(payload.Parameters),
                    message
                );
            };

            // These stay null unless the branch below assigns them. A null key makes ExportImpl
            // skip both the cache lookup and the cache store.
            SystemCachingSettings cachingSettings = null;
            ReportCachingSettings reportCachingSettings = null;
            string exportCachingKey = null;

            // When the header is absent, requestSource is empty and compares unequal to
            // "Scheduler". Only temporary report ids and requests marked as coming from the
            // scheduler bypass caching.
            Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
            if ((!Utils.TryParseTemporaryId(reportId, out _)) && (requestSource != "Scheduler"))
            {
                // The configuration value holds JSON for the system-wide caching settings. A blank
                // value leaves cachingSettings null.
                string systemCachingSettings = settings["reports:reporting:cachingSettings"];
                if (!string.IsNullOrWhiteSpace(systemCachingSettings))
                {
                    cachingSettings = System.Text.Json.JsonSerializer.Deserialize<SystemCachingSettings>(systemCachingSettings);
                }

                if (!string.IsNullOrEmpty(reportDocument.Meta))
                {
                    // Meta is parsed as a JSON object. The value under the caching key
                    // deserializes as a JsonElement, whose ToString yields its raw JSON for the
                    // second deserialization below.
                    var json = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(reportDocument.Meta);
                    if (cachingSettings != null && json.ContainsKey(CachingController.CachingSettingsKey))
                    {
                        var storedSettings = System.Text.Json.JsonSerializer.Deserialize<CachingPayload>(json[CachingController.CachingSettingsKey].ToString());
                        // cachingSettings is only assigned when the configuration value is
                        // non-blank, so stored report caching settings are only used when the
                        // system caching settings are configured.
                        reportCachingSettings = new ReportCachingSettings(storedSettings, cachingSettings.AllowUserToChangeExpiry, cachingSettings.AllowUserToChangeType, cachingSettings.Enabled);
                    }
                }

                // A key is built only when this check passes on the combined report and system
                // settings.
                if (Utils.IsExportCachingEnabled(reportCachingSettings))
                {
                    // The settings entries are joined with semicolons, so the resulting text
                    // follows the dictionary's enumeration order. The key parts are the extension,
                    // the parameter string, the literal "export" and this settings text, combined
                    // with the session and report id.
                    var exportSettings = $"{string.Join(";", payload.Settings)}";
                    exportCachingKey = Utils.GenerateCacheKey(
                        new List<string>() {
                            extensionName,
                            DocumentAuditLogImpl.GenerateParameterString(payload.Parameters),
                            "export",
                            exportSettings
                        },
                        storageSession,
                        reportId
                    );
                }
            }

            _logger.LogDebug($"Starting export of report {reportId}.");
            // Control passes to ExportImpl with the possibly null caching settings and key.
            return await ExportImpl(workerJobService, workerJobDescription, addDocumentAuditLog, reportCachingSettings, cacheService, exportCachingKey);
        }

        [HttpPost("/api/reporting/exportTemplate/{reportId}/{exportSettingTemplateId}/{overrideExportSettings=false}")]
        public async Task<IActionResult> ExportTemplate(
            [FromBody] ReportingPayloads.Worker.Payloads.Export.ExportPayload payload,
            [FromServices] IWorkerJobService workerJobService,
            [FromServices] IConfiguration settings,
            [FromServices] IMemoryCache memoryCache,
            [FromServices] IStorageSession storageSession,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] ILocalStoreService storeService,
            [FromServices] IExportSettingTemplateService exportSettingTemplateService,
            [FromServices] IFennetixDistributedCacheService cacheService,
            [FromServices] IUserFunctionService userFunctionService,
            string reportId,
            string exportSettingTemplateId,
            bool overrideExportSettings
        )
        {
            Document reportDocument;
            try
            {
                reportDocument = DocumentHelper.GetAvailableDocumentById(storageSession, storeService, reportId);
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to export of report {0}. Reason: {1}", reportId, ex.Message);
                _logger.LogDebug("Reason (extended): {0}", ex);
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(ex.Message, ex)));
            }

            // All templates are enumerated and the first whose Id matches is used. An unknown id
            // returns 404 before any job is sent.
            var exportSettingTemplate = exportSettingTemplateService.Get().Where(est => est.Id == exportSettingTemplateId).FirstOrDefault();

            if (exportSettingTemplate == null)
                return NotFound();

            // The merged dictionary replaces the request's settings. Both the worker payload and
            // the cache key below therefore see the template values combined with the permitted
            // overrides.
            payload.Settings = Merge(exportSettingTemplate.ExportSettings, payload.Settings, exportSettingTemplate.AllowedSettings, overrideExportSettings);

            var workerJobDescription = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = reportDocument?.Title,
                DocumentType = reportDocument?.DocumentType,
                ContentType = "application/json",
                WorkerRequirements = "rpt$render",
                Uri = $"/api/export/{reportId}/{exportSettingTemplate.ExportType}",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, GetAuthToken(Request), System.Text.Json.JsonSerializer.Serialize(payload), userFunctionService),
                JobCreator = storageSession.CurrentUser.FriendlyName
            };

            Action addDocumentAuditLog = () =>
            {
                // The message always names the template's ExportType in upper case, for example
                // "xlsx" becomes "XLSX".
                var message = $"Report exported successfully. Extension name is {exportSettingTemplate.ExportType.ToUpper()}";
                DocumentAuditLogImpl.AddDocumentAuditLog(
                    storageSession,
                    auditLogService,
                    HttpContext,
                    reportId,
                    correlationContextAccessor.CorrelationContext.CorrelationId,
                    "Export",
                    DocumentAuditLogImpl.GenerateParameterString(payload.Parameters),
                    message
                );
            };

            SystemCachingSettings cachingSettings = null;
            ReportCachingSettings reportCachingSettings = null;
            string exportCachingKey = null;

            Request.Headers.TryGetValue("RequestSource", out StringValues requestSource);
            // This uses the same caching eligibility rules as Export: no temporary ids and no
            // scheduler-originated requests.
            if ((!Utils.TryParseTemporaryId(reportId, out _)) && (requestSource != "Scheduler"))
            {
                string systemCachingSettings = settings["reports:reporting:cachingSettings"];
                if (!string.IsNullOrWhiteSpace(systemCachingSettings))
                {
                    cachingSettings = System.Text.Json.JsonSerializer.Deserialize<SystemCachingSettings>(systemCachingSettings);
                }

                if (!string.IsNullOrEmpty(reportDocument.Meta))
                {
                    var json = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, object>>(reportDocument.Meta);
                    if (cachingSettings != null && json.ContainsKey(CachingController.CachingSettingsKey))
                    {
                        var storedSettings = System.Text.Json.JsonSerializer.Deserialize<CachingPayload>(json[CachingController.CachingSettingsKey].ToString());
                        reportCachingSettings = new ReportCachingSettings(storedSettings, cachingSettings.AllowUserToChangeExpiry, cachingSettings.AllowUserToChangeType, cachingSettings.Enabled);
                    }
                }

                if (Utils.IsExportCachingEnabled(reportCachingSettings))
                {
                    var exportSettings = $"{string.Join(";", payload.Settings)}";
                    // The key uses the template's ExportType in place of a route extension, and
                    // the merged settings text.
                    exportCachingKey = Utils.GenerateCacheKey(
                        new List<string>() {
                            exportSettingTemplate.ExportType,
                            DocumentAuditLogImpl.GenerateParameterString(payload.Parameters),
                            "export",
                            exportSettings
                        },
                        storageSession,
                        reportId
                    );
                }
            }

            _logger.LogDebug($"Starting export of report {reportId} from exportTemplate.");
            return await ExportImpl(workerJobService, workerJobDescription, addDocumentAuditLog, reportCachingSettings, cacheService, exportCachingKey);
        }

        /// <summary>
        /// The result starts as a copy of dest with every value converted by ToString. Each source
        /// entry then overwrites or adds its key when overriding is forced, when the key is absent
        /// from allowedSettings, or when allowedSettings maps the key to true. Example: dest
        /// {A:"1",B:"2"}, source {B:"3",C:"4"}, allowed {B:false}. With override false the result
        /// is {A:"1",B:"2",C:"4"}. With override true it is {A:"1",B:"3",C:"4"}.
        /// </summary>
        internal static Dictionary<TKey, string> Merge<TKey, TValue1, TValue2>(
            IDictionary<TKey, TValue1> dest,
            IDictionary<TKey, TValue2> source,
            IDictionary<TKey, bool> allowedSettings,
            bool overrideExportSettings
        )
        {
            var result = new Dictionary<TKey, string>(dest.ToDictionary(k => k.Key, k => k.Value.ToString()));
            foreach (var kvp in source)
            {
                // A key missing from allowedSettings counts as overridable. Only an explicit false
                // entry blocks the request's value.
                if (overrideExportSettings || !allowedSettings.TryGetValue(kvp.Key, out var overridable) || overridable)
                {
                    result[kvp.Key] = kvp.Value.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the raw Authorization header text, including any scheme prefix. A missing header
        /// yields an empty string.
        /// </summary>
        internal static string GetAuthToken(HttpRequest request)
        {
            return request.Headers["Authorization"].ToString();
        }

        /// <summary>
        /// Runs the cache-or-worker flow and turns every outcome into an IActionResult. Results
        /// come back as JSON result URLs, BadRequest with a plugin exception DTO, or BadRequest
        /// with a plain message.
        /// </summary>
        private async Task<IActionResult> ExportImpl(
            IWorkerJobService workerJobService,
            WorkerJobDescription workerJobDescription,
            Action addDocumentAuditLog,
            ReportCachingSettings reportCachingSettings,
            IFennetixDistributedCacheService cacheService,
            string cacheKey
        )
        {
            try
            {
                // The cache is checked before any worker job starts. A hit returns the caching
                // endpoints with the key as the result id and a no-content flag of false.
                if (cacheService != null && cacheKey != null)
                {
                    var cacheItem = cacheService.Get(cacheKey);
                    if (cacheItem != null)
                    {
                        return new JsonResult(new ReportingPayloads.Plugin.Payloads.Export.ExportResultPayload($"api/reporting/caching/{cacheKey}", $"api/reporting/caching/verify/{cacheKey}", cacheKey, false));
                    }
                }

                // The request's abort token is passed so that a client disconnect can cancel
                // waiting on the worker.
                var resultRef = await workerJobService.StartAndAwaitResultOnWorker(workerJobDescription, HttpContext.RequestAborted);
                if (resultRef.IsSuccessfulResult)
                {
                    addDocumentAuditLog();
                    // The worker result id is exposed as a response header even when caching URLs
                    // are returned in the body.
                    Response.Headers.Add("workerJob-resultId", resultRef.ResultId);
                    var url = workerJobService.GetResultUri(resultRef).ToString();
                    var verificationUrl = workerJobService.GetVerificationUri(resultRef).ToString();
                    // A 204 status from the worker is reported to the client through the
                    // no-content flag in the non-cached response.
                    var nocontent = resultRef.StatusCode == System.Net.HttpStatusCode.NoContent;
                    if (cacheService != null && cacheKey != null)
                    {
                        // The callback reads the worker's output stream. Only when that response
                        // succeeds does it store the bytes and the unquoted Content-Disposition
                        // file name under the key. The absolute expiration is derived from the
                        // report's caching settings.
                        Func<HttpResponseMessage, System.Threading.CancellationToken, Task> action = async (response, ct) =>
                        {
                            Stream inFileStream = await response.Content.ReadAsStreamAsync();
                            if (response.IsSuccessStatusCode)
                            {
                                var fileNameResult = HeaderUtilities.RemoveQuotes(response.Content.Headers.ContentDisposition.FileName).ToString();
                                var item = new ExportCacheItem(Utils.ReadStreamToByteArray(inFileStream), fileNameResult);
                                cacheService.Set(cacheKey, item.Serialize(), new Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions { AbsoluteExpiration = Utils.ConvertCachingExpirationToDateTimeOffset(reportCachingSettings) });
                            };
                        };

                        // The result is read and cached before the response is returned, so the
                        // caching URLs handed back already refer to stored content.
                        await workerJobService.ReadResultFromWorker(resultRef, action, HttpContext.RequestAborted);
                        return new JsonResult(new ReportingPayloads.Plugin.Payloads.Export.ExportResultPayload($"api/reporting/caching/{cacheKey}", $"api/reporting/caching/verify/{cacheKey}", cacheKey, false));
                    }
                    return new JsonResult(new ReportingPayloads.Plugin.Payloads.Export.ExportResultPayload(url, verificationUrl, resultRef.ResultId, nocontent));
                }

                // On failure the worker's body is read as text and deserialized case-insensitively
                // into the worker exception DTO. The raw text is kept for debug logging.
                ReportingWorkerExceptionDTO errorResponse = null;
                string content = string.Empty;
                await workerJobService.ReadResultFromWorker(resultRef,
                    async (response, ct) =>
                    {
                        content = await response.Content.ReadAsStringAsync(ct);
                        errorResponse = JsonSerializer.Deserialize<ReportingWorkerExceptionDTO>(content, new
                                JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    },
                    HttpContext.RequestAborted);

                // A body that deserializes to null raises this exception. The general catch below
                // then converts it into a BadRequest carrying only its message.
                if (errorResponse == null)
                {
                    throw new InvalidOperationException("Failed to deserialize error response from worker");
                }

                _logger.LogError("Failed to export of report {0}. Reason: {1}", workerJobDescription.Id,
                    errorResponse.Message);
                _logger.LogDebug("Reason (extended): {0}", content);
                return BadRequest(new ReportingPluginExceptionDTO(new BadWorkerResponseException(errorResponse)));
            }
            catch (LRTJobCancelledException e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new LRTException(e, "reportingWorkerJobCancelled")));
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to export of report {0}. Reason: {1}", workerJobDescription.DocumentId,
                    e.Message);
                _logger.LogDebug("Reason (extended): {0}", e);
                return BadRequest(e.Message);
            }
        }
    }

    /// <summary>
    /// Holds one cached export, consisting of the output bytes and the file name taken from the
    /// worker response. Both are set only in the constructor because the setters are private.
    /// </summary>
    internal class ExportCacheItem
    {
        public ExportCacheItem(byte[] exportResult, string fileName)
        {
            ExportResult = exportResult;
            FileName = fileName;
        }
        public byte[] ExportResult { get; private set; }
        public string FileName { get; private set; }
    }
}
