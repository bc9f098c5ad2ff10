/*
 * Renders the document portal page for integration use, for authenticated users only. The Index
 * action first redirects away when the server is still initializing or when the URL checker
 * rejects the request path. Otherwise it loads portal settings and copies them, along with
 * configuration values and query flags, into ViewBag. It then calls the base controller's helper
 * setters and renders the home index view, using as its model the assets that the user's license
 * claims allow.
 */
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.ViewDataUtils;
using Belrovan.Server.ViewData.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Globalization;

namespace Belrovan.Server.Controllers
{
    [Authorize]
    public class IntegrationController : BaseController<IntegrationController>
    {
        /// <summary>
        /// Configuration goes to the base controller, which supplies the _config and _pathBase
        /// fields used in Index.
        /// </summary>
        public IntegrationController(IConfiguration config) : base(config)
        {
        }


        public async Task<IActionResult> Index([FromServices] IHostEnvironment env,
            [FromServices] IConfiguration config,
            [FromServices] IPortalInitDataService portalInitDataService,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] UrlCheckerService urlCheckerService,
            [FromQuery] bool? hideAvatarMenu,
            [FromQuery] bool? hideWelcomeScreen,
            [FromQuery] string uiType)
        {
            var status = ViewDataHelper.GetServerStatus(config);
            // The property pattern is false on a null status, so a missing status lets the request
            // continue instead of redirecting.
            if (status is { ServerInitializing: true })
            {
                return this.Redirect($"{_pathBase}/initializing");
            }
            var portalSettings = await ViewDataHelper.GetPortalSettingsAsync(portalInitDataService);
            // Only the exact result "valid" passes; any other string sends the user to the error
            // page with errorid common_10003.
            if (urlCheckerService.CheckUrl("document-portal", this.Request.Path) != "valid")
            {
                return this.Redirect($"{_pathBase}/error?errorid=common_10003");
            }
            // uiType "Mobile" or "MOBILE" gives "mobile-" because of the ToLower call; null, empty
            // or any other value gives an empty prefix.
            ViewBag.Prefix = !string.IsNullOrEmpty(uiType) && uiType.ToLower() == "mobile" ? "mobile-" : "";
            ViewBag.Title = portalSettings.Title;
            ViewBag.DisplayEmptyTags = portalSettings.DisplayEmptyTags;
            ViewBag.AllowCustomSchedule = portalSettings.AllowCustomSchedule;
            ViewBag.AllowEditPersonalInformation = portalSettings.AllowEditPersonalInformation;
            ViewBag.AllowEditPersonalTheme = portalSettings.AllowEditPersonalTheme;
            ViewBag.Theme = await ThemeSettings.GetThemeSettingsAsync(portalSettings, Request.Query["theme"], true);
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.DefaultTagsMode = portalSettings.DefaultTagsMode.ToString();
            ViewBag.IsDevEnv = env.IsDevelopment();
            // The welcome screen starts hidden and is only shown when neither the configuration
            // key nor the portal setting hides it.
            ViewBag.HideWelcomeScreen = true;
            if (!_config.GetValue<bool>("HideWelcomeScreen") && !portalSettings.HideWelcomeScreen)
            {
                ViewBag.WelcomeURLSettings = GetWelcomeUrlSettings();
                // Inside that branch, a missing query flag leaves the screen shown and true hides
                // it. For example, config false, setting false and no query flag give false here.
                ViewBag.HideWelcomeScreen = hideWelcomeScreen != null && hideWelcomeScreen.Value;
            }
            // The sort enums are passed to the view as their integer values.
            ViewBag.DefaultDocumentSortColumn = (int)portalSettings.DefaultDocumentSortColumn;
            ViewBag.DefaultDocumentSortType = (int)portalSettings.DefaultDocumentSortType;
            ViewBag.IsIntegration = true;

            ViewBag.AllowUrlHideActions = portalSettings.AllowUrlHideActions;
            ViewBag.AllowRoleControlColumn = portalSettings.AllowRoleControlColumn;
            ViewBag.HideActions = RemoveLineFeed(portalSettings.HideActions);
            ViewBag.HideDocumentListColumns = RemoveLineFeed(portalSettings.HideDocumentListColumns);
            ViewBag.WCAGCompatibility = portalSettings.WCAGCompatibility;
            ViewBag.AutoDismissNotifications = portalSettings.AutoDismissNotifications;
            ViewBag.DurationOfNotifications = portalSettings.DurationOfNotifications;
            ViewBag.DefaultDocumentViewType = portalSettings.DefaultDocumentViewType;

            ViewBag.ShowGlobalTenant = portalSettings.ShowGlobalTenant;
            ViewBag.EnableWebPageDocument = portalSettings.EnableWebPageDocument;
            ViewBag.EnableNewCreationPanel = portalSettings.EnableNewCreationPanel;
            ViewBag.EnableDocumentDraft = portalSettings.EnableDocumentDraft;
            ViewBag.SupportLanguages = portalSettings.SupportLanguages;
            ViewBag.EnablePreviewDocumentByTitle = portalSettings.EnablePreviewDocumentByTitle;

            // This is true only when the value is "true" in any letter case; a missing key or any
            // other text gives false.
            ViewBag.EnableSoftDelete = string.Equals(config[ConfigurationKeys.SoftDelete_Enable], "true", StringComparison.OrdinalIgnoreCase);
            ViewBag.SoftDeleteRetentionTime = config[ConfigurationKeys.SoftDelete_RetentionTime];

            ViewBag.EnableCreateSemanticModel = string.Equals(config["EnableCreateSemanticModel"], "true", StringComparison.OrdinalIgnoreCase);

            var reportPermissionsJson = config["reports:reporting:reportPermissionsOptions"];
            // When the option is missing or whitespace, both export and print are allowed;
            // otherwise the JSON is deserialized, and malformed JSON throws a JsonException.
            ViewBag.ReportPermissionsOptions = string.IsNullOrWhiteSpace(reportPermissionsJson)
                ? new ViewDataHelper.ReportPermissionsOptions
                {
                    allowExport = true,
                    allowPrint = true
                }
                : JsonSerializer.Deserialize<ViewDataHelper.ReportPermissionsOptions>(reportPermissionsJson);

            // 获取集成令牌名称
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"]) ? "token" : config["IntegrationTokenName"];

            SetHideAvatarMenu(portalSettings, hideAvatarMenu);
            SetFavicon(portalSettings);
            SetEdition();
            SetLogos(portalSettings);
            // This query is lazy, so the claims are scanned again for each asset tested below.
            var licenseKeys = this.User.Claims.Where(c => c.Type == "license").Select(c => c.Value);
            // An asset is kept when it needs no license, or when its PluginKey matches a license
            // claim value, ignoring case.
            var assets = ViewDataHelper.Assets
                .Where(a => !a.Licenseable || licenseKeys.Contains(a.PluginKey, StringComparer.OrdinalIgnoreCase))
                .ToList();
            // The explicit path renders the shared home view instead of a view named after this
            // controller.
            return View("Views/Home/Index.cshtml", assets);
        }
    }
}
