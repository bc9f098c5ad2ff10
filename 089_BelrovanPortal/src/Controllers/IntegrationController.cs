/*
 * Serves the portal's integration entry page to signed-in users. It redirects when no proxy
 * endpoints are defined, when the backend reports that it is still initializing, or when the
 * document-portal path check fails. Otherwise it copies the portal settings into ViewBag and
 * renders the shared home view with the assets the user's license claims allow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Belrovan.Portal.Backend;
using Belrovan.Portal.Backend.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Belrovan.Portal.Controllers
{
    [Authorize]
    public class IntegrationController : BaseController<IntegrationController>
    {
        /// <summary>
        /// The configuration goes to the base class, which provides the _config and _pathBase
        /// members used below.
        /// </summary>
        public IntegrationController(IConfiguration config) : base(config) { }

        public async Task<IActionResult> Index(
            [FromServices] IHostEnvironment env,
            [FromQuery] bool? hideAvatarMenu,
            [FromQuery] bool? hideWelcomeScreen,
            [FromQuery] string uiType)
        {
            // In case no connections where defined
            if (Startup.ProxyEndpoints == null || Startup.ProxyEndpoints.Count < 1)
            {
                return Redirect(_pathBase + "/no-connection");
            }

            var serverStatus = await BackendClient.GetServerStatus();
            // A null status does not block the page; only a status that reports initialization
            // redirects.
            if(serverStatus != null)
            {
                if (serverStatus.ServerInitializing)
                {
                    return Redirect(_pathBase + "/initializing");
                }
            }

            var portalSettings = await BackendClient.PortalSettings(this.HttpContext, false);

            // Any result other than the exact string "valid" sends the user to the common error
            // page.
            string checkPathResult = await CheckPath("document-portal");
            if (checkPathResult != "valid")
            {
                return Redirect(_pathBase + "/error?errorid=common_10003");
            }

            // Views settings
            ViewBag.Prefix = !string.IsNullOrEmpty(uiType) && uiType.ToLower() == "mobile" ? "mobile-" : "";

            ViewBag.Title = portalSettings.Title;
            ViewBag.DisplayEmptyTags = portalSettings.DisplayEmptyTags;
            ViewBag.AllowCustomSchedule = portalSettings.AllowCustomSchedule;
            ViewBag.AllowEditPersonalInformation = portalSettings.AllowEditPersonalInformation;
            ViewBag.AllowEditPersonalTheme = portalSettings.AllowEditPersonalTheme;
            ViewBag.Theme = await PortalThemeSettings.GetThemeSettingsAsync(portalSettings, (string)Request.Query["theme"]);
            ViewBag.Language = portalSettings.Language;
            ViewBag.DefaultTagsMode = portalSettings == null ? TagsMode.List.ToString() : portalSettings.DefaultTagsMode.ToString();
            ViewBag.IsDevEnv = env.IsDevelopment();

            ViewBag.HideWelcomeScreen = true; // Reset HideWelcomeScreen
            // The welcome screen can appear only when neither the HideWelcomeScreen configuration
            // key nor the portal setting hides it. In that case the query value decides, and a
            // missing value shows the screen: config false, setting false and no query gives
            // false.
            if (!_config.GetValue<bool>("HideWelcomeScreen") && !portalSettings.HideWelcomeScreen)
            {
                ViewBag.WelcomeURLSettings = GetWelcomeURLSettings();
                ViewBag.HideWelcomeScreen = hideWelcomeScreen ?? false;
            }
            ViewBag.IsIntegration = true;
            ViewBag.AllowUrlHideActions = portalSettings.AllowUrlHideActions;
            ViewBag.HideActions = RemoveLineFeed(portalSettings.HideActions);
            ViewBag.HideDocumentListColumns = RemoveLineFeed(portalSettings.HideDocumentListColumns);
            ViewBag.WCAGCompatibility = portalSettings.WCAGCompatibility;
            ViewBag.AutoDismissNotifications = portalSettings.AutoDismissNotifications;
            ViewBag.ShowGlobalTenant = portalSettings.ShowGlobalTenant;
            ViewBag.EnableWebPageDocument = portalSettings.EnableWebPageDocument;
            ViewBag.EnableNewCreationPanel = portalSettings.EnableNewCreationPanel;

            // set hideAvatarMenu, favicon, edition and logos
            SetHideAvatarMenu(portalSettings, hideAvatarMenu);
            SetFavicon(portalSettings);
            SetEdition();  
            SetLogos(portalSettings);
            
            // Collects the values of every license claim. The query is deferred, so it runs again
            // for each asset checked below.
            var licenseKeys = User.Claims.Where(c => c.Type == "license")
                .Select(c=>c.Value);

            // An asset is kept when it is not licenseable or its PluginKey matches any license
            // value, ignoring case. For example, a licenseable asset with key "Reports" is kept
            // for a claim value "reports".
            return View("Views/Home/Index.cshtml", Startup.Assets.Where(a => !a.Licenseable || licenseKeys.Contains(a.PluginKey, StringComparer.OrdinalIgnoreCase)).ToList());
        }   
    }
}
