/*
 * Serves the portal's MVC pages: the main portal shell, status and error pages, and the favicon.
 * Each page action loads the portal settings through the injected init-data service, then fills
 * ViewBag with the theme, language and favicon the Razor view needs. Index checks several things
 * before filling the full set of portal options: whether the server is still initializing, the
 * license, and the request URL. Failed checks redirect under the path base to the initializing or
 * error pages. ServerState reports initialization progress as JSON, and Retry sends the browser
 * back to the portal root.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using Belrovan.Server.ViewData.Models;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Services;
using Belrovan.Server.Helpers;
using Grapecity.Enterprise.ViewDataUtils;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using IdentityModel.Client;
using Belrovan.Server.License;
using System.Net.Http;
using System.Globalization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Http;
using System.IO;
using Akka;

namespace Belrovan.Server.Controllers
{
    /// <summary>
    /// Controller for portal pages; configuration passed to the constructor is handed to the base
    /// controller, and Index later reads it back through _config.
    /// </summary>
    public class HomeController : BaseController<HomeController>
    {
        public HomeController (IConfiguration config) : base (config) {
        }

        /// <summary>
        /// Requires an authenticated user. Each failed check returns a redirect at once, so the
        /// ViewBag setup below runs only for an initialized, licensed request on a valid URL.
        /// </summary>
        [Authorize]
        public async Task<IActionResult> Index ([FromServices] IHostEnvironment env,
                                                [FromServices] IConfiguration config,
                                                [FromServices] UrlCheckerService urlCheckerService,
                                                [FromServices] IPortalInitDataService portalInitDataService,
                                                [FromServices] ISupportLanguageService supportLanguageService,
                                                [FromQuery] string uiType) {
            // A null status is treated as "not initializing", so the portal loads normally when no
            // status is available.
            var serverStatus = ViewDataHelper.GetServerStatus(config);
            if (serverStatus != null && serverStatus.ServerInitializing)
            {
                return Redirect($"{_pathBase}/initializing");
            }
            // When no plugin is licensed, the page is not shown; the error page instead receives
            // flags as extra query parameters.
            var status = LicenseHelper.GetLicenseStatus(this.HttpContext);
            if(status.LicensedPlugins == LicensedPluginEnum.None)
            {
                // Both conditions must hold: a trial license status and the "ProductEdition"
                // setting equal to exactly "CN".
                var isCnVersionExpired = status.LicenseStatus == PureLicenseStatus.Trail && config["ProductEdition"] == "CN";
                var isAdmin = UserInfoHelper.GetAllRoles(this.HttpContext).Contains("administrator");
                // Flags are appended in order; an administrator on an expired CN trial gets
                // "&showAdminButton=true&cnVersionExpired=true", and a non-admin with a normal
                // trial gets nothing extra.
                var extendedErrorMessageKey = isAdmin ? "&showAdminButton=true" : string.Empty;
                extendedErrorMessageKey += isCnVersionExpired ? "&cnVersionExpired=true" : string.Empty;
                return Redirect($"{ _pathBase}/error?errorid=err_invalid_license{extendedErrorMessageKey}");
            }
            // Any result other than the exact string "valid" counts as a failure for the
            // "document-portal" path.
            if (urlCheckerService.CheckUrl("document-portal", Request.Path) != "valid") {
                return Redirect($"{ _pathBase}/error?errorid=common_10003");
            }
            // The prefix picks the view variant; uiType "Mobile" or "mobile" gives "mobile-",
            // while a missing or any other value gives "".
            ViewBag.Prefix = !string.IsNullOrEmpty(uiType) && uiType.ToLower() == "mobile" ? "mobile-" : "";
            var reportPermissionsOptionsStr = config["reports:reporting:reportPermissionsOptions"];
            // A missing or blank setting falls back to allowing both export and print; otherwise
            // the setting must be JSON for ReportPermissionsOptions, and malformed JSON makes
            // JsonSerializer throw.
            var rptPermissionOps = string.IsNullOrWhiteSpace(reportPermissionsOptionsStr) ? new ViewDataHelper.ReportPermissionsOptions() { allowExport = true, allowPrint = true } : JsonSerializer.Deserialize<ViewDataHelper.ReportPermissionsOptions>(reportPermissionsOptionsStr);
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            // Both hide lists go through RemoveLineFeed before they reach the view.
            var formatedHideActions = RemoveLineFeed(portalSettings.HideActions);
            var formatedHideDocumentListColumns = RemoveLineFeed(portalSettings.HideDocumentListColumns);
            ViewBag.Title = portalSettings.Title;
            ViewBag.DisplayEmptyTags = portalSettings.DisplayEmptyTags;
            ViewBag.AllowCustomSchedule = portalSettings.AllowCustomSchedule;
            // A "theme" query parameter is passed with the portal settings, so the URL can
            // influence the theme.
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            // The language comes from the request's current culture name, normalized by the
            // language service.
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.DefaultTagsMode = portalSettings.DefaultTagsMode.ToString();
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.IsIntegration = false;
            ViewBag.AllowEditPersonalInformation = portalSettings.AllowEditPersonalInformation;
            ViewBag.AllowEditPersonalTheme = portalSettings.AllowEditPersonalTheme;
            ViewBag.AllowUrlHideActions = portalSettings.AllowUrlHideActions;
            ViewBag.AllowRoleControlColumn = portalSettings.AllowRoleControlColumn;
            ViewBag.HideActions = formatedHideActions;
            ViewBag.HideDocumentListColumns = formatedHideDocumentListColumns;
            ViewBag.HideWelcomeScreen = portalSettings.HideWelcomeScreen;
            // Both the server setting and the portal setting must leave the welcome screen
            // visible; otherwise WelcomeURLSettings is never set and the view sees no value.
            if (!_config.GetValue<bool>("HideWelcomeScreen") && !portalSettings.HideWelcomeScreen)
            {
                ViewBag.WelcomeURLSettings = GetWelcomeUrlSettings();
            }
            ViewBag.WCAGCompatibility = portalSettings.WCAGCompatibility;
            ViewBag.AutoDismissNotifications = portalSettings.AutoDismissNotifications;
            ViewBag.DurationOfNotifications = portalSettings.DurationOfNotifications;
            ViewBag.DefaultDocumentViewType = portalSettings.DefaultDocumentViewType;
            ViewBag.ShowGlobalTenant = portalSettings.ShowGlobalTenant;
            ViewBag.EnableWebPageDocument = portalSettings.EnableWebPageDocument;
            ViewBag.EnableNewCreationPanel = portalSettings.EnableNewCreationPanel;
            // Sort column and sort type enums are handed to the view as their integer values.
            ViewBag.DefaultDocumentSortColumn = (int)portalSettings.DefaultDocumentSortColumn;
            ViewBag.DefaultDocumentSortType = (int)portalSettings.DefaultDocumentSortType;
            ViewBag.UserId = UserInfoHelper.GetUserId(this.HttpContext);
            ViewBag.EnableDocumentDraft = portalSettings.EnableDocumentDraft;
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            ViewBag.EnablePreviewDocumentByTitle = portalSettings.EnablePreviewDocumentByTitle;
            // Only a value equal to "true" (any case) enables soft delete; "1", "yes" or a missing
            // key leave it disabled.
            ViewBag.EnableSoftDelete = string.Equals(config[Grapecity.Enterprise.Server.ConfigurationKeys.SoftDelete_Enable], "true", StringComparison.OrdinalIgnoreCase);
            ViewBag.SoftDeleteRetentionTime = config[Grapecity.Enterprise.Server.ConfigurationKeys.SoftDelete_RetentionTime];
            ViewBag.EnableCreateSemanticModel = string.Equals(config["EnableCreateSemanticModel"], "true", StringComparison.OrdinalIgnoreCase);
            ViewBag.ReportPermissionsOptions = rptPermissionOps;
            // Falls back to "token" when the setting is missing or empty.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];

            SetHideAvatarMenu(portalSettings);
            SetFavicon(portalSettings);
            SetLogos(portalSettings);
            SetEdition();

            // Collects the values of every "license" claim on the user; the query is evaluated
            // again for each asset tested below.
            var licenseKeys = from c in this.User.Claims where c.Type == "license" select c.Value;
            // Assets not marked Licenseable are always kept; a licensable asset is kept only if
            // its PluginKey matches a license claim ignoring case, so a claim "Reports" admits key
            // "reports".
            return View(ViewDataHelper.Assets
                .Where(a => !a.Licenseable || licenseKeys.Contains(a.PluginKey, StringComparer.OrdinalIgnoreCase)).ToList());
        }
    
        /// <summary>
        /// Renders the server-unavailable page with a fixed title, icon and header resource key,
        /// plus the theme, language and favicon.
        /// </summary>
        public async Task<IActionResult> NoConnection([FromServices] IHostEnvironment env,
                                                      [FromServices] ISupportLanguageService supportLanguageService,
                                                      [FromServices] IPortalInitDataService portalInitDataService) {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = "No Connection";
            ViewBag.Icon = "mdi-emoticon-dead";
            ViewBag.HeaderText = "headerServerUnavailable";
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            SetFavicon(portalSettings);
            SetEdition();
            ViewBag.IsDevEnv = env.IsDevelopment();
            return View();
        }

        /// <summary>
        /// Reuses the NoConnection view with a spinning icon and an initializing header key; Index
        /// redirects here while the server is initializing.
        /// </summary>
        public async Task<IActionResult> Initializing([FromServices] IHostEnvironment env,
                                                      [FromServices] ISupportLanguageService supportLanguageService,
                                                      [FromServices] IPortalInitDataService portalInitDataService)
        {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = "Server Initializing";
            ViewBag.Icon = "mdi-loading mdi-spin";
            ViewBag.HeaderText = "headerServerInitializing";
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            SetFavicon(portalSettings);
            SetEdition();
            ViewBag.IsDevEnv = env.IsDevelopment();
            return View("NoConnection");
        }

        /// <summary>
        /// Open to anonymous users, so the page can be shown before sign-in.
        /// </summary>
        [AllowAnonymous]
        public async Task<IActionResult> BrowserNotSupported([FromServices] IHostEnvironment env,
                                                            [FromServices] ISupportLanguageService supportLanguageService,
                                                            [FromServices] IPortalInitDataService portalInitDataService)
        {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            // The three message sentences come from a resource package chosen by the formatted
            // language code; the package must contain all three keys.
            var sentences = BrowserNotSupportResourceHelper.GetResourcePackage(ViewBag.Language);
            ViewBag.FirstSentence = sentences["FirstSentence"];
            ViewBag.SecondSentence = sentences["SecondSentence"];
            ViewBag.ThirdSentence = sentences["ThirdSentence"];
            SetFavicon(portalSettings);
            return View();
        }

        /// <summary>
        /// Sends the browser to the path base, or to "/" when no path base is set.
        /// </summary>
        public async Task<IActionResult> Retry()
        {
            return Redirect(string.IsNullOrEmpty(_pathBase) ? "/" : _pathBase);
        }

        /// <summary>
        /// Returns status true whenever the server is not initializing, including when no status is
        /// available; while initializing it returns false together with the status info list.
        /// </summary>
        public async Task<IActionResult> ServerState([FromServices] IConfiguration configuration)
        {
            var serverStatus = ViewDataHelper.GetServerStatus(configuration);
            if (serverStatus != null && serverStatus.ServerInitializing)
            {
                return Json(new { status = false, infolist = serverStatus.InfoList });
            }
            return Json(new { status = true });
        }

        /// <summary>
        /// Same page as ServerDisconnected, but with the logout option shown and its own message
        /// key.
        /// </summary>
        public async Task<IActionResult> ConcurrenceCountInsufficient([FromServices] IHostEnvironment env,
            [FromServices] ISupportLanguageService supportLanguageService, [FromServices] IPortalInitDataService portalInitDataService)
        {
            var result = await ConcurrenceInvalidAsync(portalInitDataService, supportLanguageService, true, "ConcurrenceCountInsufficient");
            return result;
        }

        /// <summary>
        /// Shares ConcurrenceInvalidAsync with the logout option hidden.
        /// </summary>
        public async Task<IActionResult> ServerDisconnected([FromServices] IHostEnvironment env,
            [FromServices] ISupportLanguageService supportLanguageService, [FromServices] IPortalInitDataService portalInitDataService)
        {
            var result = await ConcurrenceInvalidAsync(portalInitDataService, supportLanguageService, false, "ServerDisconnected");
            return result;
        }

        /// <summary>
        /// Builds the shared "ConcurrenceInvalid" view; messageKey selects the text the view shows
        /// and showLogout toggles its logout option.
        /// </summary>
        async Task<IActionResult> ConcurrenceInvalidAsync(IPortalInitDataService portalInitDataService, ISupportLanguageService supportLanguageService, bool showLogout, string messageKey)
        {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            SetFavicon(portalSettings);
            SetEdition();
            ViewBag.MessageKey = messageKey;
            ViewBag.ShowLogout = showLogout;

            return View("ConcurrenceInvalid");
        }

        /// <summary>
        /// Error page reached from Index's redirects; the errorid and flag query parameters are
        /// left for the view to read.
        /// </summary>
        public async Task<IActionResult> Error([FromServices] IHostEnvironment env,
                                              [FromServices] ISupportLanguageService supportLanguageService,
                                              [FromServices] IPortalInitDataService portalInitDataService) {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            ViewBag.Title = portalSettings.Title;
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"]);
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            SetFavicon(portalSettings);
            return View();
        }
    
        /// <summary>
        /// Served at "favicon" to anonymous users with caching disabled, so a changed favicon
        /// setting shows up on the next request.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("favicon")]
        [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<IActionResult> Favicon([FromServices] IPortalInitDataService portalInitDataService)
        {
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            var favicon = portalSettings.Favicon;
            // Keeps only the text after the first comma, which strips a data-URL header such as
            // "data:image/x-icon;base64,". With no comma, IndexOf gives -1, the substring starts
            // at 0, and the whole string is decoded. Text that is not valid Base64 makes
            // FromBase64String throw.
            var bitmap = Convert.FromBase64String(favicon.Substring(favicon.IndexOf(',') + 1));
            return File(bitmap, "image/x-icon");
        }
    }
}
