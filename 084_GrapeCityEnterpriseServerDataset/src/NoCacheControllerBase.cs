/*
 * Base class for MVC controllers that turns off response caching for every action and applies the
 * dataset plugin exception filter, with T as the deriving controller so the logger is typed to it.
 * Helpers read portal settings from configuration and turn them into a path prefix, favicon URL,
 * title and edition. SetDesignerInitData puts these, plus theme, language and assembly version,
 * into the ViewBag before a designer view is rendered. The logger is built on first use from the
 * current request's context.
 */
using System;
using System.Globalization;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Grapecity.Enterprise.Server.Dataset
{
    using System.Net;

    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    [DatasetPluginExceptionFilter]
    public class NoCacheControllerBase<T> : Controller
        where T : NoCacheControllerBase<T>
    {
        private readonly IConfiguration configuration;
        private readonly IHttpLoopback2 httpLoopback2;
        private CustomLogger<T> _logger;

        /// <summary>
        /// Static in a generic type, so it is read once per closed type and shared by all of its
        /// instances; the version is taken from the assembly that holds DataSourceController.
        /// </summary>
        private static readonly Version _asmVer = typeof(DataSourceController).Assembly.GetName().Version;

        public NoCacheControllerBase(IConfiguration config, IHttpLoopback2 httpLoopback)
        {
            configuration = config;
            httpLoopback2 = httpLoopback;
        }

        protected string GetPathBase()
        {
            var pathBase = configuration["PathBase"];

            if (!string.IsNullOrWhiteSpace(pathBase))
            {
                // Slashes are trimmed from both ends and a single leading slash is added, so
                // "app", "/app/" and "app/" all become "/app".
                pathBase = "/" + pathBase.Trim('/');
            }
            else
            {
                // A blank or missing setting gives an empty prefix, so the concatenated paths
                // start at the site root.
                pathBase = string.Empty;
            }

            return pathBase;
        }

        protected string GetFavicon(IConfiguration settings)
        {
            // Only the exact value "/favicon-white.ico" is kept, and any other or missing value
            // falls back to "/favicon". For example, PathBase "app" with no favicon setting gives
            // "/app/favicon".
            var resPath = settings["portal:portal:favicon"] == "/favicon-white.ico" ? "/favicon-white.ico" : "/favicon";
            var pathBase = GetPathBase();
            return pathBase + resPath;
        }

        protected string GetSiteName(IConfiguration settings)
        {
            return settings["portal:portal:title"];
        }

        protected string GetProductEdition(IConfiguration settings)
        {
            return settings["ProductEdition"].ToLower();
        }
        protected void SetStatusCode(HttpStatusCode statusCode)
        {
            Response.StatusCode = (int) statusCode;
        }

        protected void SetFavicon(string favicon)
        {
            var pathBase = GetPathBase();
            // Same choice as GetFavicon, but it takes the raw setting value and stores the result
            // for the view.
            ViewBag.Favicon = favicon == "/favicon-white.ico" ? pathBase + favicon : pathBase + "/favicon";
        }

        protected void SetDesignerInitData(string id, IHostEnvironment env, IConfiguration config,
            ICustomThemeService themeService, ISupportLanguageService supportLanguageService)
        {
            // A null id becomes an empty string, so the view always receives a string.
            ViewBag.Id = string.IsNullOrEmpty(id) ? string.Empty : id;
            ViewBag.Title = config["portal:portal:title"];
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.Version = _asmVer;

            var themeSetting = themeService.GetThemeSettings(null);
            ViewBag.ThemeName = themeSetting.Name;
            // Uses the culture of the current request thread, normalized by the language service.
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.AccentColor = themeSetting.AccentColor;
            ViewBag.IsBuildIn = themeSetting.IsBuildIn;
            ViewBag.CustomDisplayName = themeSetting.CustomDisplayName;


            SetFavicon(config["portal:portal:favicon"]);
            ViewBag.Edition = config["ProductEdition"].ToLower();
            // Falls back to "token" when the setting is missing or empty.
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(config["IntegrationTokenName"])
                ? "token"
                : config["IntegrationTokenName"];
        }

        private protected CustomLogger<T> Logger
        {
            get
            {
                if (_logger == null)
                {
                    // The lambdas defer reading HttpContext and the action descriptor until the
                    // logger uses them. The null-conditional avoids a throw if no controller
                    // context is set.
                    _logger = new CustomLogger<T>(() => HttpContext, () => ControllerContext?.ActionDescriptor, false);
                }
                return _logger;
            }

            set
            {
                // A null assignment is ignored, so the getter keeps returning either the lazily
                // built logger or one that was set explicitly.
                if (value == null) return;
                if (! ReferenceEquals(value, _logger))
                {
                    _logger = value;
                }
            }
        }
    }
}
