/*
 * Serves the portal's MVC pages: the authenticated main page, several status pages, a favicon
 * endpoint, and two actions that reload backend data. Index checks a chain of gates in order:
 * proxy endpoints exist, the server is not initializing, a plugin is licensed, and the
 * document-portal path is valid. It redirects to a status or error page at the first gate that
 * fails, and otherwise fills ViewBag from portal settings. Startup.ProxyEndpoints and
 * Startup.Assets are static state shared by all requests. Retry and ServerState overwrite them,
 * and Index reads them. The status pages load portal settings and theme, then set the title,
 * language and favicon for their views.
 */
using Belrovan.Portal.Backend;
using Belrovan.Portal.Backend.Models;
using Belrovan.Portal.Helpers;
using Belrovan.Portal.License;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belrovan.Portal.Controllers
{
    public class HomeController : BaseController<HomeController>
    {
        public HomeController(IConfiguration config) : base(config) { }

        /// <summary>
        /// Index is the only action in this class with an authorization attribute, and Favicon is
        /// the only one that explicitly allows anonymous access.
        /// </summary>
        [Authorize(AuthenticationSchemes = "OpenIdConnect")]
        public async Task<IActionResult> Index([FromServices] IHostEnvironment env, [FromQuery] string uiType)
        {
            // A null or empty endpoint list means the last load from the backend returned nothing,
            // so the page stops before making any backend call; Retry can reload the list.
            if (Startup.ProxyEndpoints == null || Startup.ProxyEndpoints.Count < 1)
            {
                return Redirect(_pathBase + "/no-connection");
            }

            var status = await BackendClient.GetServerStatus();
            // The null-conditional together with "== true" treats a missing status as not
            // initializing, so a null status falls through to the license check.
            if (status?.ServerInitializing == true)
            {
                return Redirect(_pathBase + "/initializing");
            }

            NotificationModel license = HttpContext.GetLicenseStatus();

            if (license.LicensedPlugins == LicensedPlugins.None)
            {
                // The license status is compared to the exact value 65536 with no bit masking.
                bool cnVersionExpired = license.LicenseStatus == 65536;
                bool isAdmin = HttpContext.GetAllRoles().Contains("administrator");
                var queryText = isAdmin ? "&showAdminButton=true" : string.Empty;
                // For an administrator whose status equals 65536, the redirect ends with
                // "err_invalid_license&showAdminButton=true&cnVersionExpired=true"; for a
                // non-admin with any other status, nothing is appended.
                queryText += cnVersionExpired ? "&cnVersionExpired=true" : string.Empty;

                return Redirect(_pathBase + $"/error?errorid=err_invalid_license{queryText}");
            }
            var checkDocumentPortal = await CheckPath("document-portal");
            // Only the exact string "valid" passes; any other result from CheckPath goes to error
            // common_10003.
            if (checkDocumentPortal != "valid")
            {
                return Redirect(_pathBase + "/error?errorid=common_10003");
            }

            // The comparison ignores case, so "Mobile" gives the prefix "mobile-", while a missing
            // or other uiType gives an empty prefix.
            ViewBag.Prefix = !string.IsNullOrEmpty(uiType) && uiType.ToLower() == "mobile" ? "mobile-" : "";

            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);
            // Line feeds are removed from both hide lists before they are handed to the view.
            var formatedHideActions = RemoveLineFeed(portalSettings.HideActions);
            var formatedHideDocumentListColumns = RemoveLineFeed(portalSettings.HideDocumentListColumns);

            ViewBag.Title = portalSettings.Title;
            ViewBag.DisplayEmptyTags = portalSettings.DisplayEmptyTags;
            ViewBag.AllowCustomSchedule = portalSettings.AllowCustomSchedule;

            // An absent "theme" query value reaches the theme lookup as empty StringValues.
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Language = portalSettings.Language;

            ViewBag.DefaultTagsMode = portalSettings == null ? TagsMode.List.ToString() : portalSettings.DefaultTagsMode.ToString();
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.IsIntegration = false;

            ViewBag.AllowEditPersonalInformation = portalSettings.AllowEditPersonalInformation;
            ViewBag.AllowEditPersonalTheme = portalSettings.AllowEditPersonalTheme;
            ViewBag.AllowUrlHideActions = portalSettings.AllowUrlHideActions;
            ViewBag.HideActions = formatedHideActions;
            ViewBag.HideDocumentListColumns = formatedHideDocumentListColumns;
            ViewBag.HideWelcomeScreen = portalSettings.HideWelcomeScreen;
            // Welcome URL settings are computed only when neither the configuration flag nor the
            // portal setting hides the welcome screen; otherwise ViewBag.WelcomeURLSettings is
            // left unset.
            if (!_config.GetValue<bool>("HideWelcomeScreen") && !portalSettings.HideWelcomeScreen)
            {
                ViewBag.WelcomeURLSettings = GetWelcomeURLSettings();
            }
            ViewBag.WCAGCompatibility = portalSettings.WCAGCompatibility;

            ViewBag.AutoDismissNotifications = portalSettings.AutoDismissNotifications;
            ViewBag.DurationOfNotifications = portalSettings.DurationOfNotifications;

            ViewBag.ShowGlobalTenant = portalSettings.ShowGlobalTenant;

            ViewBag.EnableWebPageDocument = portalSettings.EnableWebPageDocument;

            ViewBag.EnableNewCreationPanel = portalSettings.EnableNewCreationPanel;

            SetHideAvatarMenu(portalSettings);

            SetFavicon(portalSettings);

            SetLogos(portalSettings);

            SetEdition();

            // This query is lazy and gathers the values of every "license" claim on the signed-in
            // user.
            var licenseKeys = User.Claims.Where(c => c.Type == "license").Select(c => c.Value);

            // Assets that are not licensable are always included, and licensable ones only when
            // their PluginKey matches a license claim ignoring case; for example, PluginKey "Ocr"
            // matches claim "OCR".
            return View(Startup.Assets.Where(a => !a.Licenseable || licenseKeys.Contains(a.PluginKey, System.StringComparer.OrdinalIgnoreCase)).ToList());
        }

        /// <summary>
        /// The page shown when no proxy endpoints are known uses a fixed title, icon and header
        /// resource key.
        /// </summary>
        public async Task<IActionResult> NoConnection([FromServices] IHostEnvironment env)
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);

            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = "No Connection";
            ViewBag.Icon = "mdi-emoticon-dead";
            ViewBag.HeaderText = "headerServerUnavailable";

            ViewBag.Language = portalSettings?.Language;
            SetFavicon(portalSettings);
            SetEdition();

            ViewBag.IsDevEnv = env.IsDevelopment();

            return View();
        }

        /// <summary>
        /// This page reuses the NoConnection view and changes only the title, a spinning icon and
        /// the header key.
        /// </summary>
        public async Task<IActionResult> Initializing([FromServices] IHostEnvironment env)
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);

            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = "Server Initializing";
            ViewBag.Icon = "mdi-loading mdi-spin";
            ViewBag.HeaderText = "headerServerInitializing";

            ViewBag.Language = portalSettings.Language;
            SetFavicon(portalSettings);
            SetEdition();

            ViewBag.IsDevEnv = env.IsDevelopment();

            return View("NoConnection");
        }

        public async Task<IActionResult> BrowserNotSupported([FromServices] IHostEnvironment env)
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Language = portalSettings.Language;
            // The resource package is chosen by the portal language, and the three sentence keys
            // are read from it directly.
            Dictionary<string, string> infos = BrowserNotSupportResourceHelper.GetResourcePackage(ViewBag.Language);
            ViewBag.FirstSentence = infos["FirstSentence"];
            ViewBag.SecondSentence = infos["SecondSentence"];
            ViewBag.ThirdSentence = infos["ThirdSentence"];
            SetFavicon(portalSettings);
            return View();
        }

        /// <summary>
        /// Both static collections are replaced, and the redirect to the site root or path base
        /// makes Index run its gates again with the new data.
        /// </summary>
        public async Task<IActionResult> Retry()
        {
            Startup.ProxyEndpoints = await BackendClient.EndPoints();
            Startup.Assets = await BackendClient.Assets();
            return Redirect(string.IsNullOrEmpty(_pathBase) ? "/" : _pathBase);
        }

        /// <summary>
        /// Get server online state. Return true or false.
        /// </summary>
        /// <returns>
        /// Scenarios 1: backend service is available, return server online state.
        /// </returns>
        /// <returns>
        /// Scenarios 2: backend service is unavailable, return json false.
        /// </returns>
        public async Task<IActionResult> ServerState()
        {
            // Reload proxyEndpoints and assets from the backend.
            Startup.ProxyEndpoints = await BackendClient.EndPoints();
            // Both fields are overwritten before the check below, so an empty reload also clears
            // the shared state that Index sees.
            Startup.Assets = await BackendClient.Assets();

            // Scenarios 2: If the Service is Unavailable, proxyEndpoints will be null or empty and returns json(false).
            if (Startup.ProxyEndpoints == null || Startup.ProxyEndpoints.Count < 1)
            {
                return Json(new { success = false }); //Scenarios 2
            }
            // Scenarios 1: Check server whether is online.
            var status = await BackendClient.GetServerStatus();
            if (status?.ServerInitializing == true)
            {
                // While the server is initializing, the status InfoList is returned alongside
                // success = false.
                return Json(new { success = false, infoList = status.InfoList });
            }
            return Json(new { success = true });
        }

        public async Task<IActionResult> ConcurrenceCountInsufficient([FromServices] IHostEnvironment env)
        {
            // Shows the shared concurrency view with a logout option.
            return await ConcurrenceInvalid(env, true, "ConcurrenceCountInsufficient");
        }

        public async Task<IActionResult> ServerDisconnected([FromServices] IHostEnvironment env)
        {
            // Uses the same view as ConcurrenceCountInsufficient but without the logout option.
            return await ConcurrenceInvalid(env, false, "ServerDisconnected");
        }

        private async Task<IActionResult> ConcurrenceInvalid(IHostEnvironment env, bool showLogout, string messageKey)
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Language = portalSettings.Language;
            SetFavicon(portalSettings);
            SetEdition();

            // The message key is passed on to the view as a key, not as finished text.
            ViewBag.MessageKey = messageKey;
            ViewBag.ShowLogout = showLogout;

            return View("ConcurrenceInvalid");
        }

        public async Task<IActionResult> Error([FromServices] IHostEnvironment env)
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext);
            // Title and Language use null-conditional access, so a null settings object leaves
            // both unset.
            ViewBag.Title = portalSettings?.Title;
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.Language = portalSettings?.Language;
            SetFavicon(portalSettings);

            return View();
        }

        /// <summary>
        /// Anonymous access and NoStore mean the icon is fetched fresh on every request, so a
        /// changed favicon setting takes effect at once.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("favicon")]
        [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
        public async Task<IActionResult> Favicon()
        {
            PortalSettings portalSettings = await BackendClient.PortalSettings(HttpContext); ;
            // Only the text after the first comma is decoded, so "data:image/x-icon;base64,AAAB"
            // decodes "AAAB"; with no comma, IndexOf returns -1, the start index becomes 0, and
            // the whole string is decoded.
            var bytes = System.Convert.FromBase64String(portalSettings.Favicon.Substring(portalSettings.Favicon.IndexOf(',') + 1));
            // The bytes are always served as image/x-icon, whatever format the stored data has.
            return File(bytes, "image/x-icon");
        }
    }
}
