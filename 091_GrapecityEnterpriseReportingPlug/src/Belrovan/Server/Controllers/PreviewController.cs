/*
 * Opens a report or template in the viewer for the view-report role, either as a page or, on a
 * config route, as JSON settings. An id that Utils.IsId rejects is first resolved through
 * ReferenceResolvingController. Viewer settings are filled next, and draft settings are added only
 * when drafts are enabled.
 */
using Grapecity.Enterprise.Reporting.Plugin;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Extensions;

namespace Belrovan.Server.Controllers
{

    [Route("reports/view")]
    [Route("templates/view")]
    [Authorize(Roles = "view-report")]
    public class PreviewController : Controller
    {
        [HttpGet("{documentId}")]
        [HttpGet("config/{documentId}")]
        public async Task<ActionResult> IndexAsync(
            string documentId,
            [FromServices] IConfigurationService settings,
            [FromServices] ICustomThemeService themeService,
            [FromServices] IExecuteSession executeSession,
            [FromServices] IHttpLoopback2 loopback,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromQuery(Name = "token")] string token = "")
        {
            // Both flags come from the raw path: "/config" anywhere selects JSON output, and a
            // path beginning with /templates marks the id as a template.
            var isAsPlugin = Request.Path.Value.Contains("/config");
            var isTemplate = Request.Path.Value.StartsWith("/templates");

            if (!Utils.IsId(documentId))
            {
                var doc = ReferenceResolvingController.GetResolvedDocument(documentId, "", executeSession);
                // If resolution finds nothing, the original string is passed on unchanged.
                documentId = doc.HasValue ? doc.Value.Id : documentId;
            }

            dynamic vb = isAsPlugin ? new System.Dynamic.ExpandoObject() : ViewBag;
            PreviewUtils.InitPluginViewBag(vb, settings, supportLanguageService, token, documentId, isTemplate);
            PreviewUtils.InitViewerViewBag(vb, settings, themeService);

            if (Utils.EnableDocumentDraft(settings))
            {
                PreviewUtils.InitDraftViewBag(vb, settings, documentId);
            }

            // View() with no name uses this action's default view.
            return isAsPlugin ? Json(vb) : View();
        }
    }
}
