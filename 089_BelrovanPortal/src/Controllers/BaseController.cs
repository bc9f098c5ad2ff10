using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belrovan.Portal.Backend;
using Belrovan.Portal.Backend.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Serilog;

namespace Belrovan.Portal.Controllers
{
    /// <summary>
    /// Base of the portal's page controllers: the configuration, the path base put in front of
    /// redirect addresses, a Serilog logger named after the controller and the view data every
    /// portal page sets from the portal settings.
    /// </summary>
    public abstract class BaseController<T> : Controller where T : BaseController<T>
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        protected readonly IConfiguration _config;

        /// <summary>
        /// The "PathBase" setting as "" or "/name".
        /// </summary>
        protected readonly string _pathBase;

        protected Serilog.ILogger Logger { get; } = Log.ForContext<T>();

        protected BaseController(IConfiguration config)
        {
            _config = config;
            _pathBase = Startup.GetPathBase(config);
        }

        /// <summary>
        /// The product edition in lower case ("zh", "en"), empty when not configured.
        /// </summary>
        protected void SetEdition()
        {
            ViewBag.Edition = _config?["ProductEdition"]?.ToLower() ?? string.Empty;
        }

        /// <summary>
        /// The avatar menu is hidden when the request asks for it; otherwise it shows.
        /// </summary>
        protected void SetHideAvatarMenu(PortalSettings portalSettings, bool? hideAvatarMenu = null)
        {
            ViewBag.HideAvatarMenu = hideAvatarMenu ?? false;
        }

        /// <summary>
        /// The default favicon keeps its own path, as the server's pages keep it; a custom one (a data
        /// URI in the portal settings) is served by HomeController.Favicon.
        /// </summary>
        protected void SetFavicon(PortalSettings portalSettings)
        {
            ViewBag.Favicon = _pathBase + (portalSettings?.Favicon == "/favicon-white.ico" ? portalSettings.Favicon : "/favicon");
        }

        protected void SetLogos(PortalSettings portalSettings)
        {
            ViewBag.LargeLogo = portalSettings?.LargeLogo;
            ViewBag.SmallLogo = portalSettings?.SmallLogo;
            ViewBag.LoginLogo = portalSettings?.LoginLogo;
            ViewBag.LoginImage = portalSettings?.LoginImage;
        }

        /// <summary>
        /// The welcome screen's links: the "WelcomeURLSettings" configuration section as a JSON
        /// object of name/address pairs ("{}" when not configured).
        /// </summary>
        protected string GetWelcomeURLSettings()
        {
            var settings = _config?.GetSection("WelcomeURLSettings").GetChildren().ToDictionary(s => s.Key, s => s.Value);
            return JsonConvert.SerializeObject(settings ?? new System.Collections.Generic.Dictionary<string, string>());
        }

        /// <summary>
        /// Removes line feeds from a multi-line setting, so "a,\nb" gives "a,b".
        /// </summary>
        protected static string RemoveLineFeed(string text)
        {
            return text?.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// Asks the server's URL checker whether the request path is a valid address of the given
        /// portal; "valid" or "invalid", and "invalid" when the server cannot answer.
        /// </summary>
        protected async Task<string> CheckPath(string portal)
        {
            try
            {
                var url = QueryHelpers.AddQueryString(BackendClient.BackendUrl + "/urlchecker",
                    new System.Collections.Generic.Dictionary<string, string> { { "portal", portal }, { "path", Request.Path.ToString() } });
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    string authorization = Request.Headers["Authorization"];
                    if (string.IsNullOrEmpty(authorization))
                    {
                        authorization = "Bearer " + await HttpContext.GetTokenAsync("access_token");
                    }
                    request.Headers.TryAddWithoutValidation("Authorization", authorization);
                    using (var response = await _httpClient.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return "invalid";
                        }
                        return (await response.Content.ReadAsStringAsync()).Trim().Trim('"');
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Check path error");
                return "invalid";
            }
        }
    }
}
