/*
 * Renders the stored web-page documents and the web-page designer. The viewer route looks up a
 * document by id that is also of the web-page type, reads the Url from its attachment, and passes
 * it to the view along with the portal settings. The create and edit routes share one helper that
 * fills the view bag with title, theme, language, edition, version and token name before rendering
 * the same designer view. A separate endpoint reports whether relative URLs are allowed. The
 * assembly version is read once and shared by every request.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Belrovan.SharedResources.Plugin;
using Belrovan.SharedResources.Plugin.Controllers;
using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;
using System.Globalization;
using Microsoft.Extensions.Configuration;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Scheduler.Controllers
{
    public class WebPagesController : Controller
    {
        private static Version _version;

        static WebPagesController()
        {
            // Runs once per process, so the version is looked up a single time rather than on each
            // request.
            _version = typeof(WebPagesController).Assembly.GetName().Version;
        }

        [HttpGet("/webPages/view/{id?}")]
        public IActionResult View(string id, [FromServices] IStorageSession documentSession, [FromServices] Grapecity.Enterprise.Server.Services.IConfigurationService config)
        {
            // Both the id and the document type must match, so an id that belongs to a document of
            // another type gets the same error redirect as a missing one.
            var doc = documentSession.Query<Document>().FirstOrDefault(s => s.Id == id && s.Value.DocumentType == SharedResourcesPlugin.WebPageDocType.Key);
            if (doc == null)
            {
                return Redirect(ControllerInfoHelper.GetPathBase(config) + "/error/?errorid=common_10003&hidebackbtn=true");
            }
            var content = documentSession.GetAttachmentContent(doc);
            var json = ModelSerializer<WebpageAttachment>.Deserialize(content);
            ViewBag.ContentUrl = json.Url;
            ViewBag.Version = _version;
            ViewBag.Title = config["portal:portal:title"];
            // Falls back to "token" when the key is missing or set to an empty string.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];
            SetFavicon(config["portal:portal:favicon"]);
            return View("Views/WebPages/View.cshtml");
        }

        [Authorize(Roles = "create-web-page")]
        [HttpGet("/webPages/create")]
        public async Task<IActionResult> CreateAsync([FromServices]IConfiguration config, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] ICustomThemeService themeService)
        {
            SetDesignerInitData(null, config, themeService, supportLanguageService);
            return View("Views/WebPages/Index.cshtml");
        }


        [HttpGet("/webPages/edit/{id?}")]
        public IActionResult Edit(string id, [FromServices]IConfiguration config, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] ICustomThemeService themeService)
        {
            SetDesignerInitData(id, config, themeService, supportLanguageService);
            return View("Views/WebPages/Index.cshtml");
        }

        [HttpGet("/webPages/config")]
        public IActionResult GetWebPageConfig([FromServices]IConfiguration config)
        {
            var configValue = config["Webpage:AllowRelativeUrl"];
            // The result stays false when the setting is missing or is not a valid boolean, so
            // relative URLs are off unless the setting is explicitly "true".
            Boolean.TryParse(configValue, out bool result);
            return Ok(new { allowRelativeUrl = result });
        }

        protected void SetDesignerInitData(string id, IConfiguration config, ICustomThemeService themeService, ISupportLanguageService supportLanguageService)
        {
            // Create passes null, which becomes an empty string here, so the designer view always
            // receives a string id.
            ViewBag.Id = string.IsNullOrEmpty(id) ? string.Empty : id;
            ViewBag.Title = config["portal:portal:title"];
            var theme = themeService.GetThemeSettings(null);
            ViewBag.ThemeName = theme.Name;
            ViewBag.IsBuildIn = theme.IsBuildIn;
            ViewBag.CustomDisplayName = theme.CustomDisplayName;
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.Edition = config["ProductEdition"].ToLower();
            ViewBag.Version = _version;
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];
            SetFavicon(config["portal:portal:favicon"]);
        }

        protected void SetFavicon(string favicon)
        {
            // Only the exact value "/favicon-white.ico" is kept. Any other setting, including a
            // missing one, becomes "/favicon".
            ViewBag.Favicon = favicon == "/favicon-white.ico" ? favicon : "/favicon";
        }
    }
}
