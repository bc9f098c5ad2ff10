/*
 * Serves the report designer under the "reports" route, either as the Index view or, for the paths
 * containing "/config", as the same settings returned in JSON. Both actions follow the same path:
 * they check the request first, fill one view-bag object through the PreviewUtils and DesignUtils
 * initialisers in a fixed order, add draft settings when drafts are enabled, and then choose the
 * response type. Creating requires the "create-report" role, while editing carries no role
 * attribute and first turns a non-storage report identifier into a document id when a search finds
 * one.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Dynamic;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Reporting.Plugin;

namespace Belrovan.Server.Controllers
{
    [Route("reports")]
    public class DesignController : Controller
    {
        // GET /reports/create/
        [HttpGet("create")]
        [HttpGet("create/config")]
        [Authorize(Roles = "create-report")]
        public async Task<ActionResult> CreateAsync([FromServices] ILicenseService licenseService, [FromServices] IConfigurationService settings, [FromServices] ICustomThemeService themeService, [FromServices] ISupportLanguageService supportLanguageService, [FromQuery(Name = "token")] string token = "", [FromQuery(Name = "reportType")] string reportType = "", [FromQuery(Name = "templateId")] string templateId = "")
        {
            // A single flag picks the response type for both the license error and the final
            // result, so "create" and "create/config" share one body.
            var isConfigRequest = Request.Path.Value.Contains("/config");

            if (licenseService.DocumentsExceedLicensedCount(ReportingPlugin.REPORTING_PLUGIN_KEY))
            {
                var errorPage = $"error?errorId=reports_10001";
                // A page request is redirected; a config request receives a JSON object whose
                // "redirect" property holds the same relative error path.
                if (!isConfigRequest)
                    return Redirect(errorPage);
                dynamic json = new ExpandoObject();
                json.redirect = errorPage;
                return Json(json);
            }

            // A config request fills a fresh ExpandoObject so the JSON holds only the values set
            // below, rather than whatever the controller's ViewBag already carries.
            var viewBag = isConfigRequest ? new ExpandoObject() : this.ViewBag;
            PreviewUtils.InitPluginViewBag(viewBag, settings, supportLanguageService, token);
            PreviewUtils.InitViewerViewBag(viewBag, settings, themeService);
            DesignUtils.InitDesignerViewBag(viewBag, settings, themeService);
            DesignUtils.InitViewBag(viewBag, reportType, templateId);

            if (Utils.EnableDocumentDraft(settings))
                DesignUtils.InitDraftViewBag(viewBag, settings);

            // The cast gives the two branches a common type, since JsonResult and ViewResult
            // differ.
            return isConfigRequest ? (ActionResult)Json(viewBag) : View("Index");
        }

        // GET /reports/edit/:reportId
        [HttpGet("edit/{reportId}")]
        [HttpGet("edit/config/{reportId}")]
        public async Task<ActionResult> EditAsync(
            [FromRoute] string reportId,
            [FromServices] IConfigurationService settings,
            [FromServices] IExecuteSession executeSession,
            [FromServices] ICustomThemeService themeService,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] IDocumentDraftService draftService,
            [FromQuery(Name = "token")] string token = "",
            [FromQuery(Name = "readOnly")] bool readOnly = false)
        {
            var isConfigRequest = Request.Path.Value.Contains("/config");

            if (string.IsNullOrWhiteSpace(reportId))
            {
                return BadRequest();
            }
            else
            {
                StorageDocumentId documentId;

                // reportId is not a valid storage document ID, maybe it's a human readable document ID or display name
                if (!Utils.TryParseStorageDocumentId(reportId) &&
                    ReferenceResolvingController.TryResolveByDbSearch(reportId, executeSession, out documentId))
                {
                    reportId = documentId.DocId;
                }
            }

            dynamic viewBag = isConfigRequest ? new ExpandoObject() : this.ViewBag;

            PreviewUtils.InitPluginViewBag(viewBag, settings, supportLanguageService, token, reportId);
            PreviewUtils.InitViewerViewBag(viewBag, settings, themeService);
            DesignUtils.InitDesignerViewBag(viewBag, settings, themeService);
            // Editing passes empty report type and template values and forwards only the readOnly
            // flag.
            DesignUtils.InitViewBag(viewBag, "", "", readOnly);

            if (Utils.EnableDocumentDraft(settings))
                DesignUtils.InitDraftViewBag(viewBag, settings, draftService, reportId);

            return isConfigRequest ? (ActionResult)Json(viewBag) : View("Index");
        }
    }
}
