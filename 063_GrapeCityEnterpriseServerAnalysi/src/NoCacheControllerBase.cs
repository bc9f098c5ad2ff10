/*
 * Base controller whose ResponseCache attribute marks responses as not cacheable, and which fills
 * ViewBag with portal settings for page rendering. The injected configuration supplies title,
 * favicon, token name and edition to SetDesignerInitData, while the theme and language services
 * are passed in per call. GetFavicon and SetFavicon apply the same rule: only the exact value
 * /favicon-white.ico is kept, and anything else, including a missing setting, becomes /favicon.
 */
using Grapecity.Enterprise.Server.Services;
using System;
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using IHttpLoopback2 = Grapecity.Enterprise.Server.Services.IHttpLoopback2;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    /// <summary>
    /// 不缓存控制器基类
    /// </summary>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class NoCacheControllerBase<T> : Controller
        where T : NoCacheControllerBase<T>
    {
        /// <summary>
        /// Source of the portal settings that SetDesignerInitData reads.
        /// </summary>
        private readonly IConfiguration configuration;
        private readonly IHttpLoopback2 httpLoopback2;

        /// <summary>
        /// 不缓存控制器基类构造函数
        /// </summary>
        public NoCacheControllerBase(IConfiguration config, IHttpLoopback2 httpLoopback)
        {
            this.configuration = config;
            this.httpLoopback2 = httpLoopback;
        }

        /// <summary>
        /// 获取 favicon icon。
        /// </summary>
        protected string GetFavicon(IConfiguration settings)
        {
            // Reads the configuration passed in, not the injected one, so the caller chooses the
            // source; a missing key yields /favicon.
            return settings["portal:portal:favicon"] == "/favicon-white.ico" ? "/favicon-white.ico" : "/favicon";
        }

        /// <summary>
        /// 获取站点名称
        /// </summary>
        protected string GetSiteName(IConfiguration settings)
        {
            // Returns null when the title key is absent.
            return settings["portal:portal:title"];
        }

        protected void SetStatusCode(HttpStatusCode statusCode)
        {
            this.Response.StatusCode = (int)statusCode;
        }

        protected void SetFavicon(string favicon)
        {
            ViewBag.Favicon = favicon == "/favicon-white.ico" ? favicon : "/favicon";
        }

        /// <summary>
        /// An empty or null id becomes an empty string, and IntegrationTokenName falls back to
        /// "token" when it is unset or empty. ProductEdition must be present, since ToLower is
        /// called on it directly. Version comes from the assembly of the runtime controller type,
        /// so a derived controller in another assembly reports that assembly's version.
        /// </summary>
        protected void SetDesignerInitData(
            string id,
            IHostEnvironment env,
            ICustomThemeService themeService,
            ISupportLanguageService supportLanguageService)
        {
            ViewBag.Id = string.IsNullOrEmpty(id) ? string.Empty : id;
            ViewBag.Title = this.configuration["portal:portal:title"];
            ViewBag.IsDevEnv = env.IsDevelopment();
            ViewBag.Version = this.GetType().Assembly.GetName().Version;
            // Theme settings are fetched once, and four ViewBag values are taken from that same
            // result.
            var themeSettings = themeService.GetThemeSettings(null);
            ViewBag.ThemeName = themeSettings.Name;
            // Language follows the current thread culture, as formatted by the language service.
            ViewBag.Language = supportLanguageService.FormatLanguageCode(CultureInfo.CurrentCulture.Name);
            ViewBag.AccentColor = themeSettings.AccentColor;
            ViewBag.IsBuildIn = themeSettings.IsBuildIn;
            ViewBag.CustomDisplayName = themeSettings.CustomDisplayName;
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(this.configuration["IntegrationTokenName"]) ? "token" : this.configuration["IntegrationTokenName"];
            this.SetFavicon(this.configuration["portal:portal:favicon"]);

            ViewBag.Edition = this.configuration["ProductEdition"].ToLower();

        }
    }
}
