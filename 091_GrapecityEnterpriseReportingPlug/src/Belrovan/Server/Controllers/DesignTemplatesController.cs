/*
 * Serves the report designer for one template. The same action answers two routes: it either
 * renders the designer page or, on the config route, returns the same settings as JSON. Four
 * helper calls fill the settings before the result type is chosen.
 */
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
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

namespace Belrovan.Server.Controllers
{

    [Route("templates")]
    public class DesignTemplatesController : Controller
    {
        [HttpGet("edit/{templateId}")]
        [HttpGet("edit/config/{templateId}")]
        public async Task<ActionResult> EditAsync(
            [FromRoute] string templateId,
            [FromServices] IConfiguration settings,
            [FromServices] ICustomThemeService themeService,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromQuery(Name = "token")] string token = "",
            [FromQuery(Name = "readOnly")] bool readOnly = false)
        {
            // Any path containing "/config" switches to plugin mode, so templates/edit/config/42
            // returns JSON and templates/edit/42 returns the page.
            var isAsPlugin = Request.Path.Value.Contains("/config");

            // A blank or whitespace id gets a 400 response before any settings are built.
            if (string.IsNullOrWhiteSpace(templateId))
            {
                return BadRequest();
            }

            // In plugin mode, a fresh ExpandoObject gives Json a standalone object to serialize.
            // Otherwise the helpers write straight into the ViewBag that the view reads.
            dynamic vb = isAsPlugin ? new System.Dynamic.ExpandoObject() : ViewBag;
            PreviewUtils.InitPluginViewBag(vb, settings, supportLanguageService, token, templateId, true);
            PreviewUtils.InitViewerViewBag(vb, settings, themeService);
            DesignUtils.InitDesignerViewBag(vb, settings, themeService);
            DesignUtils.InitViewBag(vb, "", "", readOnly);

            return isAsPlugin ? Json(vb) : View("Views/Design/Index.cshtml");
        }
    }
}
