/*
 * Serves theme CSS and other theme assets anonymously from two places: custom themes kept in
 * storage and built-in assets packaged with a server plugin. GetThemeFile picks the source from
 * the query. Without a plugin key, only storage is tried. A built-in or empty theme name goes
 * straight to the plugin. Any other name tries storage first and falls back to the plugin.
 * GetCustomThemeFile signals not found with null so that fallback can happen, while
 * GetBuiltInThemeFile always returns a final result.
 */
namespace Grapecity.Enterprise.Server.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Grapecity.Enterprise.Server.Plugins;
    using GrapeCity.Enterprise.Storage.Extension;
    using GrapeCity.Enterprise.Storage.Facade;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;

    /// <summary>
    /// Responses are cached for 31536000 seconds, which is 365 days.
    /// </summary>
    [AllowAnonymous]
    [Route("api/ThemeFiles")]
    [ResponseCache(NoStore = false, Duration = 31536000)]
    public class ThemeFilesController : BaseController<ThemeFilesController>
    {
        /// <summary>
        /// Names are matched ignoring case, so "Dark-Forest" counts as built-in and skips the
        /// storage lookup.
        /// </summary>
        private static HashSet<string> builtInThemeMap = new(System.StringComparer.OrdinalIgnoreCase)
        {
            "default", "light", "ars", "blue", "red", "forest", "dark-forest", "green", "warm-light", "minimal-blue"
        };

        private static System.Version GetAssemblyVersion(IServerPlugin plugin)
            => plugin.GetType().Assembly.GetName().Version;

        [HttpGet("{cssName}")]
        [ProducesResponseType(typeof(FileContentResult), (int)HttpStatusCode.OK)]
        public IActionResult GetThemeFile(
            string cssName,
            [FromQuery] string theme,
            [FromQuery] string version,
            [FromQuery] string plugin,
            [FromServices] IStorageSessionFactory sessionFactory,
            [FromServices] PluginRepository pluginRepository)
        {
            if (string.IsNullOrEmpty(cssName))
            {
                return NotFound(nameof(cssName));
            }

            if (string.IsNullOrEmpty(plugin))
            {
                return GetCustomThemeFile(cssName, theme, sessionFactory) ?? this.NotFound(nameof(plugin));
            }

            // An empty theme is passed on to the plugin asset as it is, so the asset decides what
            // a missing theme name yields.
            if (string.IsNullOrEmpty(theme) || builtInThemeMap.Contains(theme))
            {
                var builtInFile = GetBuiltInThemeFile(cssName, theme, version, plugin, pluginRepository);
                return builtInFile;
            }

            return GetCustomThemeFile(cssName, theme, sessionFactory) ??
                GetBuiltInThemeFile(cssName, theme, version, plugin, pluginRepository);
        }

        private IActionResult GetCustomThemeFile(string cssName, string theme, IStorageSessionFactory sessionFactory)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return null;
            }

            // Theme display names and CSS names are uppercased before lookup. For example, theme
            // "ocean" and "site.css" are looked up as "OCEAN" and "SITE.CSS"; the file is keyed by
            // the found theme's Id together with that name.
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);
            var t = session.ReadCacheOrFetch<
                Grapecity.Enterprise.Server.Storage.Theme>("DisplayName", theme.ToUpper());
            if (t != null)
            {
                var file = session.ReadCacheOrFetch<
                    Grapecity.Enterprise.Server.Storage.ThemeFile>("ThemeIdAndCssName", new[]
                {
                    t.Id,
                    cssName.ToUpper()
                });

                if (file != null)
                {
                    Logger.Debug("get {@filename} file in {@themename} theme", cssName, theme);
                    return this.File(file.Value.Data, "text/css", cssName);
                }
            }

            return null;
        }

        private IActionResult GetBuiltInThemeFile(
            string assetName,
            string themeName,
            string asmVersion,
            string pluginKey,
            PluginRepository pluginRepository)
        {
            var plugin = pluginRepository.Modules.FirstOrDefault(p => p.Key == pluginKey);
            if (plugin == null)
            {
                return this.NotFound(nameof(plugin));
            }

            var cliVersion = GetAssemblyVersion(plugin);
            if (asmVersion != cliVersion.ToString())
            {
                return this.NotFound("assembly version");
            }

            // Asset names are compared exactly, unlike built-in theme names.
            var asset = plugin.Assets.FirstOrDefault(a => a.Name == assetName);
            if (asset == null)
            {
                return this.NotFound(nameof(asset));
            }

            Logger.Debug("get {@filename} file in builtIn theme", assetName);
            // The asset produces the stream for the given theme name. A null stream means the
            // asset has no variant for that theme, and the 404 names both parts, for example
            // "main.css.dark".
            var stream = asset.GetData(themeName);
            if (stream == null)
            {
                return this.NotFound(assetName + "." + themeName);
            }

            return this.File(stream, asset.ContentType, asset.Name);
        }
    }
}
