/*
 * Serves the dashboard designer and viewer pages to authenticated users. Every page action first
 * checks the "dashboards" license and, if it is missing, redirects to an error page whose URL
 * BuildRedirectUrl builds. Edit and view also confirm through RedirectToNotFound that the document
 * exists in the injected storage session. InitViewBagAsync then fills ViewBag with theme,
 * language, user, configuration and license values for the Razor views. Designer renders nothing:
 * it only forwards to create or edit.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Controllers;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using Semver;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    /// <summary>
    /// All actions sit under the "dashboards" route prefix and need an authenticated user; create
    /// and view also demand a role.
    /// </summary>
    [Route("dashboards")]
    [Authorize]
    public class DashboardViewController : Controller
    {

        private readonly IConfiguration _configuration;
        /// <summary>
        /// Used both to check that a document exists and to read a document's Meta when choosing
        /// the default viewer.
        /// </summary>
        private readonly IStorageSession _documentSession;

        /// <summary>
        /// Read once per process in the static constructor and exposed to the views as
        /// ViewBag.Version.
        /// </summary>
        private static Version _version;
        private const string DocumentTypeName = "documents";
        /// <summary>
        /// These error paths are relative; BuildRedirectUrl puts the configured PathBase in front
        /// of them.
        /// </summary>
        private const string DOCUMENT_COUNT_EXCEEDED_REDIRECT_URL = "error?errorId=dashboards_10001&hidebackbtn=true";
        private const string DOCUMENT_NOT_FOUND_REDIRECT_URL = "error?errorId=common_10001&hidebackbtn=true";
        private const string INVALID_LICENSE_REDIRECT_URL = "error?errorId=err_invalid_license&hidebackbtn=true";

        static DashboardViewController()
        {
            _version = typeof(DashboardViewController).Assembly.GetName().Version;
        }

        public DashboardViewController(IConfiguration configuration, IStorageSession documentSession)
        {
            _configuration = configuration;
            _documentSession = documentSession;
        }

        [HttpGet("create")]
        [Authorize(Roles = "create-dashboard")]
        public async Task<IActionResult> Create([FromServices] ILicenseService licenseService
            , [FromServices] IConfigurationService settings
            , [FromServices] ICustomThemeService themeService
            , [FromServices] ILanguageSettingsFactory languageSettingsFactory)
        {
            // The license check comes before the count check. An invalid license keeps the
            // caller's query parameters on the error URL, while an exceeded count does not.
            if (!licenseService.HasLicense("dashboards"))
            {
                return Redirect(this.BuildRedirectUrl(INVALID_LICENSE_REDIRECT_URL, Request.Query));
            }
            else if (licenseService.DocumentsExceedLicensedCount("dashboards"))
            {
                return Redirect(this.BuildRedirectUrl(DOCUMENT_COUNT_EXCEEDED_REDIRECT_URL));
            }
            await InitViewBagAsync(settings, themeService, licenseService, languageSettingsFactory);
            return View("Views/Designer.cshtml");
        }

        [HttpGet("edit/{id}")]
        public async Task<IActionResult> EditAsync([FromServices] ILicenseService licenseService
            , [FromServices] IConfiguration settings
            , [FromRoute] string id
            , [FromServices] ICustomThemeService themeService
            , [FromServices] ILanguageSettingsFactory languageSettingsFactory)
        {
            if (!licenseService.HasLicense("dashboards"))
            {
                return Redirect(this.BuildRedirectUrl(INVALID_LICENSE_REDIRECT_URL, Request.Query));
            }
            else if (string.IsNullOrEmpty(id))
            {
                // Request.QueryString carries its leading '?' when it is not empty, so the
                // caller's parameters reach the create page unchanged.
                return Redirect($"{Url.Action("Create")}{Request.QueryString}");
            }
            // A null result means the id is empty, the document exists, or the lookup failed, so
            // rendering goes on.
            var redirectResult = RedirectToNotFound(id);
            if (redirectResult != null)
            {
                return redirectResult;
            }
            await InitViewBagAsync(settings, themeService, licenseService, languageSettingsFactory, id);
            return View("Views/Designer.cshtml");

        }

        /// <summary>
        /// With no id the user goes to create, otherwise to edit; in both cases the query string is
        /// appended.
        /// </summary>
        [HttpGet("design/{id?}")]
        public IActionResult Designer([FromServices] ILicenseService licenseService,
            [FromServices] IConfiguration settings,
            [FromRoute] string id,
            [FromQuery(Name = "theme")] string theme = "default")
        {
            if (!licenseService.HasLicense("dashboards"))
            {
                return Redirect(this.BuildRedirectUrl(INVALID_LICENSE_REDIRECT_URL, Request.Query));
            }
            else if (string.IsNullOrEmpty(id))
            {
                return Redirect($"{Url.Action("Create")}{Request.QueryString}");
            }
            return Redirect($"{Url.Action("Edit", new { id })}{Request.QueryString}");
        }

        [HttpGet("view/{id}")]
        [Authorize(Roles = "view-dashboard")]
        public async Task<IActionResult> ViewerAsync([FromServices] ILicenseService licenseService, [FromServices] IConfigurationService settings, [FromRoute] string id
             , [FromServices] ICustomThemeService themeService
            , [FromServices] ILanguageSettingsFactory languageSettingsFactory)
        {
            if (!licenseService.HasLicense("dashboards"))
            {
                return Redirect(this.BuildRedirectUrl(INVALID_LICENSE_REDIRECT_URL, Request.Query));
            }
            RedirectResult redirectResult = RedirectToNotFound(id);
            if (redirectResult != null)
            {
                return redirectResult;
            }

            await InitViewBagAsync(settings, themeService, licenseService, languageSettingsFactory, id);

            return View("Views/Viewer.cshtml");
        }

        /// <summary>
        /// The query parameter "lite" decides outright. Without it, the configured defaultViewer
        /// applies, and the document's Meta defaultViewer overrides that. For example, with no
        /// query, config "lite" and Meta defaultViewer "full", the result is false.
        /// </summary>
        private bool getEnableLite(IConfiguration settings, string id = "")
        {
            bool enableLite = false;
            Request.Query.TryGetValue("lite", out var liteValue);
            // A missing parameter turns into an empty string and falls through. Casing is ignored,
            // so "TRUE" gives true, while any other non-empty value such as "1" gives false.
            var liteString = liteValue.ToString().ToLower();
            if (!string.IsNullOrEmpty(liteString))
            {
                return liteString== "true" ? true : false;
            }
            // Only "full" and "lite" are recognised; any other configured value leaves the result
            // false.
            string liteStr = settings["dashboards:dashboardsViewerConfiguration:defaultViewer"];
            if (!string.IsNullOrEmpty(liteStr))
            {
                if (liteStr.ToString() == "full")
                {
                    enableLite = false;
                }
                else if (liteStr.ToString() == "lite")
                {
                    enableLite = true;
                }
            }


            if (!String.IsNullOrEmpty(id))
            {
                // The document is loaded on every call that has an id. If Meta is not valid JSON,
                // JObject.Parse throws and the page request fails.
                var envlop = _documentSession.Get<Document>(id);
                if (envlop.Value.Meta != null)
                {
                    var obj = JObject.Parse(envlop.Value.Meta);
                    var defaultViewer = obj.GetValue("defaultViewer");
                    if (defaultViewer != null)
                    { 
                        // Any value other than "lite" selects the full viewer, even when the
                        // configuration chose lite.
                        enableLite = defaultViewer.ToString() == "lite" ? true : false;
                    }
                }
            }
            return enableLite;
        }

        /// <summary>
        /// With no "scenario" parameter the theme background is always shown. With one, it is shown
        /// only when applyThemeBackground equals "true" in any casing.
        /// </summary>
        private bool getShowApplicationBg()
        {
            Request.Query.TryGetValue("scenario", out var scenario);
            Request.Query.TryGetValue("applyThemeBackground", out var showBg);

            if (string.IsNullOrEmpty(scenario))
            {
                return true;
            }
            else {
                return (!string.IsNullOrEmpty(showBg) && showBg.ToString().ToLower() == "true");
            }
          
        }

        /// <summary>
        /// Create calls this without an id. ViewBag.Id is then empty, and getEnableLite skips the
        /// document lookup.
        /// </summary>
        private async Task InitViewBagAsync(IConfiguration settings, ICustomThemeService themeService, ILicenseService licenseService, ILanguageSettingsFactory languageSettingsFactory, string id = "")
        {
            ViewBag.Version = _version;
            var portalThemeSettings = themeService.GetThemeSettings(null);
            ViewBag.Theme = portalThemeSettings.Name;
            ViewBag.IsBuildInTheme = portalThemeSettings.IsBuildIn;
            ViewBag.CustomDisplayName = portalThemeSettings.CustomDisplayName;
            ViewBag.Id = id;
            var languageSettings = languageSettingsFactory.Create(User.Claims);
            ViewBag.defaultLng = await languageSettings.GetCurrrentLanguageAsync("");
            // Only the exact value "/favicon-white.ico" selects the white icon; anything else,
            // including a missing setting, gives "favicon".
            ViewBag.favicon = settings["portal:portal:favicon"] == "/favicon-white.ico" ? "favicon-white.ico" : "favicon";
            // First throws if the user has no "userid" claim, so every caller needs that claim.
            ViewBag.UserId = User.Claims.First((c) => c.Type == "userid").Value;
            ViewBag.Edition = settings["ProductEdition"];
            ViewBag.PluginKey = "dashboards";
            ViewBag.enableDeveloperMode = settings["dashboards:dashboardsConfiguration:enableDeveloperMode"];
            ViewBag.clickAction = settings["dashboards:dashboardsViewerConfiguration:clickAction"];
            ViewBag.contextMenuActions = settings["dashboards:dashboardsViewerConfiguration:contextMenuActions"];
            ViewBag.defaultViewer = settings["dashboards:dashboardsViewerConfiguration:defaultViewer"];
            //1.Priority to use query parameters;
            //2.Use the value of the plugin configuration file by default;
            ViewBag.enableLite = getEnableLite(settings,id);
            ViewBag.systemName = settings["portal:portal:title"];
            ViewBag.showWizard = settings["dashboards:dashboardsDesignerConfiguration:showWizard"];
            ViewBag.enableDraft = settings["portal:portal:EnableDocumentDraft"];
            ViewBag.availableComponents = settings["dashboards:dashboardsDesignerConfiguration:availableComponents"];
            ViewBag.showInspectorWhenOpen = settings["dashboards:dashboardsDesignerConfiguration:showInspectorWhenOpen"];
            ViewBag.showMobileDesigner = settings["dashboards:dashboardsDesignerConfiguration:showMobileDesigner"];
            ViewBag.showPanelWhenOpen = settings["dashboards:dashboardsDesignerConfiguration:showPanelWhenOpen"];
            ViewBag.showHelp = settings["dashboards:dashboardsDesignerConfiguration:showHelp"];
            ViewBag.applyThemeBackground = getShowApplicationBg();


            bool autoDismissNotifications = settings.GetValue<bool>("portal:portal:autoDismissNotifications", defaultValue: false);
            int showingNotificationInterval = settings.GetValue<int>("portal:portal:durationOfNotifications");
            // Seconds become milliseconds: a duration of 5 gives 5000. When auto-dismiss is off
            // the value is 0. A missing duration reads as 0.
            ViewBag.notificationTime = autoDismissNotifications ? showingNotificationInterval * 1000 : 0;
            var licenseStatus = licenseService.GetLicenseStatus("dashboards");
            // This compares the dynamic ViewBag value read from "ProductEdition"; only edition
            // "ZH" gets ContainerFilterScope.
            if (this.ViewBag.Edition == "ZH")
            {
                ViewBag.ContainerFilterScope = settings["dashboards:dashboardsViewerConfiguration:containerFilterScope"];
            }
            // Booleans are sent as lowercase "true"/"false" strings so the views can write them
            // straight into script.
            ViewBag.isTrial = (licenseStatus.IsTrial && licenseStatus.LicenseStatus == PureLicenseStatus.TrialLicense).ToString().ToLower();
            ViewBag.hasCreateDataMonitorLicense = licenseService.HasLicense("dataMonitoring").ToString().ToLower();
            ViewBag.visualMarketURL = settings["VisualMarketURL"];
            // An empty or missing setting falls back to "token".
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(settings["IntegrationTokenName"]) ? "token" : settings["IntegrationTokenName"];
        }


        /// <summary>
        /// A redirect comes back only when the query succeeds and finds no document. An empty id,
        /// an existing document or any exception from storage returns null, and the page then
        /// renders.
        /// </summary>
        private RedirectResult RedirectToNotFound(string id)
        {
            if (string.IsNullOrEmpty(id))
            { 
                return null;
            }
            try
            {
                var documentExists = _documentSession.Query<Document>().Where(d => d.Id == id).Any();

                if (!documentExists)
                {
                    return Redirect(this.BuildRedirectUrl(DOCUMENT_NOT_FOUND_REDIRECT_URL));
                }
            }
            catch
            {

            }
            return null;
        }


        /// <summary>
        /// Example: PathBase "portal/" becomes "/portal/", and the target gives
        /// "/portal/error?errorId=common_10001&amp;hidebackbtn=true". An empty PathBase gives a
        /// root-relative "/error?...". Leading and trailing slashes are trimmed from the target.
        /// </summary>
        private string BuildRedirectUrl(string targetPath, IQueryCollection additionalParams = null)
        {
            string pathBase = this._configuration["PathBase"];
            if (string.IsNullOrEmpty(pathBase))
            {
                pathBase = "/";
            }
            else
            {
                pathBase = $"/{pathBase.Trim('/')}/";
            }

            var redirectUrl = pathBase + (targetPath.Trim('/'));
            if (additionalParams == null || additionalParams.Count == 0)
            {
                return redirectUrl;
            }
            // The target's own query is parsed so that extra parameters merge with it rather than
            // adding a second '?'.
            var splitUrl = redirectUrl.Split('?');
            var queryString = splitUrl.ElementAtOrDefault(1) ?? string.Empty;
            var queryStrCollection = HttpUtility.ParseQueryString(queryString);
            foreach (var keyValuePair in additionalParams)
            {
                // A caller key with the same name, such as errorId, replaces the target's value.
                // The StringValues are converted to a string, which joins repeated values with
                // commas.
                queryStrCollection[keyValuePair.Key] = keyValuePair.Value;
            }

            var paramString = queryStrCollection.ToString();
            // The parsed collection's ToString re-encodes the merged pairs as a URL query.
            return splitUrl[0] + "?" + paramString;
        }

    }
}
