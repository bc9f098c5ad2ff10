/*
 * Exposes a POST endpoint that turns a stored dashboard into a worker export job. The action loads
 * the dashboard document and builds a viewer URI, with the parameters URL-encoded into it. It also
 * finds the earliest update time among the datasets that this dashboard version references. If the
 * caller sets NoExport, it returns only the name, URI and that time. Otherwise, after the token
 * and configuration checks pass, ExportImpl waits for the worker and adds result links to the same
 * JSON object, or returns the worker's error text.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using GrapeCity.Enterprise.Dashboards.Plugin.ErrorHandling;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using ServerStorage = Grapecity.Enterprise.Server.Storage;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    /// <summary>
    /// Request body for the export action. Parameters become the dp query and go into the job
    /// payload, Token, Settings and WorkerTK are passed into that payload, and NoExport stops the
    /// action before a job starts.
    /// </summary>
    public class RenderPayload
    {
        public string Token;
        public string ExportFormat;
        public bool? RedirectResult;
        public bool? NoExport;
        public string WorkerTK;
        /// <summary>
        /// When this dictionary is empty, no dp query is appended to the viewer URI.
        /// </summary>
        public Dictionary<string, object[]> Parameters = new Dictionary<string, object[]>();
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        public string[] InteractiveActions = new string[0];
    }

    [Route("api/dashboards/worker")]
    public class DashboardScheduleTaskController : Controller
    {
        /// <summary>
        /// Joined into the worker requirement string, giving "dbd$export".
        /// </summary>
        private const string DASHBOARD_TYPE = "dbd";


        [HttpPost("export/{dashboardId}")]
        public async Task<IActionResult> Export(string dashboardId,
           [FromBody] RenderPayload payload,
           [FromServices] IWorkerJobService workerJobService,
           [FromServices] IStorageSession documentSession,
           [FromServices] IStorageSession storageSession,
           [FromServices] IConfiguration config,
           [FromServices] IAnalysisService analysisSvc,
           [FromServices] ILogger<DashboardController> logger)
        {
            // The envelope is kept, not just its value, because its Id and Version select the
            // matching document references below.
            var linkerdoc = documentSession.Query<ServerStorage.Document>().FirstOrDefault(d => d.Id == dashboardId);
            var doc = linkerdoc?.Value;
            if (doc == null)
            {
                return NotFound(new NotFoundErrorModel(dashboardId, string.Empty, Utils.DocumentType.Dashboard));
            }
            // A missing portal URI ends the request with a 404 error code before any parameters
            // are processed.
            var rootAppUri = config["portal:portal:portalUri"];
            if (string.IsNullOrEmpty(rootAppUri))
                return NotFound(new { error = "executionErr_13002" });

            var param = payload?.Parameters;
            //export job Payload
            var exportJobPayload = new
            {
                DocumentName = doc?.Title ?? "",
                DocumentPara = param?.Count > 0 ? EncodeURIComponent(JsonConvert.SerializeObject(param)) : null,
                PortalUrl = rootAppUri,
                token = payload.Token,
                settings = payload.Settings,
                WorkerTK = payload.WorkerTK
            };
            //generate request json result
            var documentPara = "dashboards/view/" + dashboardId;
            // Example: id "abc" with parameters {"p":[1]} gives
            // "dashboards/view/abc?dp=%7b%22p%22%3a%5b1%5d%7d".
            if (exportJobPayload.DocumentPara != null)
                documentPara += "?dp=" + exportJobPayload.DocumentPara;
            // Only references tied to this exact document version count toward the data timestamp.
            var docLinkers = documentSession.Query<ServerStorage.DocumentReference>().Where(dr => dr.Value.DocumentId == linkerdoc.Id && dr.Value.DocumentVersion == linkerdoc.Version).ToList();
            // Min over nullable dates skips nulls. With no dataset references, or only null dates,
            // the time falls back to local DateTime.Now.
            var date = docLinkers.Where(item => item.Value.ResourceType == "dataset").Select<Envelope<ServerStorage.DocumentReference>, DateTime?>(item =>
            {
                DateTime? updateDate = null;
                var refId = item.Value.RefId;
                // Analysis-service metadata is preferred. Without it, the stored document's
                // Modified time is used instead.
                var meta = analysisSvc.GetEntryMeta(refId);
                if (meta == null)
                {
                    var d = documentSession.Get<ServerStorage.Document>(refId);
                    updateDate = d.Modified;
                }
                else
                {
                    updateDate = meta.LastUpdated;
                }
                return updateDate;
            }).Min() ?? DateTime.Now;
            var exportJobResult = JObject.FromObject(new { name = exportJobPayload.DocumentName, uri = documentPara, latestTime = date });
            // A NoExport request returns before the token and enablePdfExport checks, so it needs
            // neither.
            if (payload.NoExport == true)
            {
                return Ok(exportJobResult);
            }
            if (string.IsNullOrEmpty(payload.Token))
                return NotFound(new { error = "executionErr_13003" });
            // GetValue<bool> yields false when the key is absent, so export stays off unless it is
            // configured.
            var enableExport = config.GetValue<bool>("dashboards:dashboardsViewerConfiguration:enablePdfExport");
            if (!enableExport)
            {
                return BadRequest(new { error = "executionErr_13005" });
            }
            // The worker receives the serialized anonymous payload, with its encoded parameters,
            // portal URL, token and settings. The job is labelled with the current user's friendly
            // name.
            return await ExportImpl(new WorkerJobDescription()
            {
                JobId = string.Empty,
                DocumentId = dashboardId,
                DocumentName = doc?.Title,
                DocumentType = doc?.DocumentType,
                ContentType = "application/json",
                WorkerRequirements = $"{DASHBOARD_TYPE}$export",
                Uri = $"api/export/{dashboardId}",
                Payload = JsonConvert.SerializeObject(exportJobPayload),
                JobCreator = storageSession.CurrentUser.FriendlyName
            }, workerJobService, exportJobResult, logger);
        }

        private async Task<IActionResult> ExportImpl(WorkerJobDescription workerJobDescription,
            IWorkerJobService workerJobService,
            JObject jsonResult,
            ILogger<DashboardController> logger)
        {
            try
            {
                // The wait is bound to the request's abort token, so a cancelled request surfaces
                // as an exception that the catch below handles.
                var jobResultRef = await
                    workerJobService.StartAndAwaitResultOnWorker(workerJobDescription, HttpContext.RequestAborted);

                if (jobResultRef.IsSuccessfulResult)
                {
                    // This adds to the JObject built in Export, so a success response carries
                    // name, uri and latestTime plus ResultUrl and ResultId.
                    jsonResult.Add("ResultUrl", workerJobService.GetResultUri(jobResultRef).ToString());
                    jsonResult.Add("ResultId", jobResultRef.ResultId);
                    return new JsonResult(jsonResult);
                }
                string errMsg = null;
                // On a failed result, the worker's response body is read as text. If the callback
                // never sets errMsg, the throw below is caught and turned into a 400.
                await workerJobService.ReadResultFromWorker(jobResultRef, async (response, ct) => { errMsg = await response.Content.ReadAsStringAsync(); }, HttpContext.RequestAborted);
                return errMsg == null ? throw new InvalidOperationException("Failed to deserialize error response from worker") : (IActionResult)BadRequest(errMsg);
            }
            catch (Exception e)
            {
                // Only the message is logged at error level; the full exception, with its stack,
                // goes to debug.
                logger.LogError("Failed to export of dashboard {0}. Reason: {1}", workerJobDescription.DocumentId, e.Message);
                logger.LogDebug("Reason (extended): {0}", e);
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Spaces end up as %20 rather than +, so "a b"
        /// becomes "a%20b".
        /// </summary>
        private static String EncodeURIComponent(String str)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            var result = HttpUtility.UrlEncode(str);
            return result.Replace("+", "%20");
        }
    }
}
