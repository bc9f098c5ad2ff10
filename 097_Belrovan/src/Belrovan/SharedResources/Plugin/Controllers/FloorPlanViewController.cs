/*
 * Serves the floor plan designer and viewer page under the floorPlans route to signed-in users.
 * Create, edit and view all render the same Razor view after SetDesignerInitData fills ViewBag
 * with the id, theme, version, site title, language, edition, token name and favicon. Edit first
 * checks that the document exists with a query, while view loads it with Get. Either action sends
 * permission or not-found failures to an error page whose URL is prefixed with
 * ControllerInfoHelper.GetPathBase. Config returns the assembly version as JSON.
 */
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Grapecity.Enterprise.Server.Storage;

namespace Belrovan.SharedResources.Plugin.Controllers
{
    [Route("floorPlans")]
    [Authorize]
    public class FloorPlanViewController : Controller
    {
        private readonly IStorageSession _documentSession;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Read once in the static constructor and shared by every instance, then passed to each
        /// page through ViewBag.Version.
        /// </summary>
        static Version _version;
        /// <summary>
        /// Relative path only; each redirect prepends
        /// ControllerInfoHelper.GetPathBase(_configuration) to it.
        /// </summary>
        const string DOCUMENT_NOT_FOUND_REDIRECT_URL = "/error?errorId=common_10001&hidebackbtn=true";
        const string DOCUMENT_NOT_PERMISSION_REDIRECT_URL = "/error?errorId=common_10002&hidebackbtn=true";
        static FloorPlanViewController()
        {
            _version = typeof(FloorPlanViewController).Assembly.GetName().Version;
        }

        public FloorPlanViewController(IStorageSession documentSession, IConfiguration configuration)
        {
            this._documentSession = documentSession;
            this._configuration = configuration;
        }

        /// <summary>
        /// Only users in the create-dashboard role reach this action; passing a null id makes
        /// ViewBag.Id empty, so the view opens with no document.
        /// </summary>
        [Authorize(Roles = "create-dashboard")]
        [HttpGet("create")]
        public async Task<IActionResult> CreateAsync([FromServices] ICustomThemeService themeService, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] IConfigurationService settings)
        {
            SetDesignerInitData(null, settings, themeService, supportLanguageService);
            return View("Views/FloorPlan.cshtml");
        }

        [HttpGet("edit/{id?}")]
        public async Task<IActionResult> EditAsync([FromRoute] string id, [FromServices] ICustomThemeService themeService, [FromServices] ISupportLanguageService supportLanguageService, [FromServices] IConfigurationService settings)
        {
            if (String.IsNullOrEmpty(id))
            {
                // Keeps the incoming query string, so edit?lang=en becomes the Create URL followed
                // by ?lang=en.
                return Redirect(Url.Action("Create") + Request.QueryString);
            }
            try
            {
                // Any() checks existence without loading the document; a false result redirects to
                // the not-found page.
                var envelope = _documentSession.Query<Document>().Where(d => d.Id == id).Any();
                if (!envelope)
                {
                    return Redirect(ControllerInfoHelper.GetPathBase(_configuration) + DOCUMENT_NOT_FOUND_REDIRECT_URL);
                }
            }
            catch { }
            // Also reached when the query throws, so the page still opens with the given id.
            SetDesignerInitData(id, settings, themeService, supportLanguageService);
            return View("Views/FloorPlan.cshtml");
        }

        [HttpGet("view/{id?}")]
        public async Task<IActionResult> ViewerAsync([FromServices] ICustomThemeService themeService, [FromServices] IConfigurationService settings,
            [FromServices] ISupportLanguageService supportLanguageService, [FromRoute] string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            Envelope<Document> document = null;
            try
            {
                // The loaded envelope is not used afterwards; the call decides whether the
                // permission or not-found redirect applies, and any other exception falls through
                // to rendering.
                document = _documentSession.Get<Document>(id);
            }
            catch (NoEntityPermissionException)
            {
                return Redirect(ControllerInfoHelper.GetPathBase(_configuration) + DOCUMENT_NOT_PERMISSION_REDIRECT_URL);
            }
            catch (EntityNotFoundException)
            {
                return Redirect(ControllerInfoHelper.GetPathBase(_configuration) + DOCUMENT_NOT_FOUND_REDIRECT_URL);
            }
            catch
            {
            }

            SetDesignerInitData(id, settings, themeService, supportLanguageService);
            return View("Views/FloorPlan.cshtml");
        }
        protected void SetDesignerInitData(string id, IConfiguration settings, ICustomThemeService themeService, ISupportLanguageService supportLanguageService)
        {
            // Null and empty ids both become string.Empty, so the view always receives a string.
            ViewBag.Id = string.IsNullOrEmpty(id) ? string.Empty : id;
            var theme = themeService.GetThemeSettings(null);
            ViewBag.Theme = theme.Name;
            ViewBag.ThemeName = theme.Name;
            ViewBag.IsBuildIn = theme.IsBuildIn;
            ViewBag.CustomDisplayName = theme.CustomDisplayName;
            ViewBag.Version = _version;
            ViewBag.SiteName = settings["portal:portal:title"];
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            // Lowercased before use, so "Enterprise" becomes "enterprise".
            ViewBag.Edition = settings["ProductEdition"].ToLower();
            // Falls back to "token" when the setting is missing or empty.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(settings["IntegrationTokenName"]) ? "token" : settings["IntegrationTokenName"];
            SetFavicon(settings["portal:portal:favicon"]);
        }
        protected void SetFavicon(string favicon)
        {
            // Only "/favicon-white.ico" is kept as given; any other value, null included, becomes
            // "/favicon".
            ViewBag.Favicon =  favicon == "/favicon-white.ico" ? favicon: "/favicon";
        }

        [HttpGet("config")]
        public ActionResult Config()
        {
            return Json(new { Version = typeof(FloorPlanViewController).Assembly.GetName().Version.ToString() });
        }
    }

}
