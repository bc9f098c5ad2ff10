/*
 * Reports theme information for the client. One action returns the theme values offered by the
 * portal plugin's settings. The other returns the names of stored custom themes whose plugin
 * version counts as expired.
 */
namespace Grapecity.Enterprise.Server.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Server.Helpers;
    using Grapecity.Enterprise.Server.Plugins;
    using Grapecity.Enterprise.Server.Services;
    using Grapecity.Enterprise.Server.Storage;
    using Grapecity.Enterprise.ViewDataUtils;
    using GrapeCity.Enterprise.Storage.Extension;
    using GrapeCity.Enterprise.Storage.Facade;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.FileProviders;

    [Route("api/theme")]
    public class ThemeController : BaseController<ThemeController>
    {
        private readonly PluginRepository _pluginRepository;

        public ThemeController(PluginRepository pluginRepository)
        {
            _pluginRepository = pluginRepository;
        }

        [HttpGet]
        [ProducesResponseType(typeof(IDictionary<string, string>), (int)HttpStatusCode.OK)]
        public ActionResult Index()
        {
            // Walks module "portal", then its settings group "portal", then the property labelled
            // "Theme". If any step finds nothing, the null propagates and the response body is
            // JSON null.
            var portalModule = _pluginRepository.Modules.FirstOrDefault(p => p.Key == "portal");
            var group = portalModule?.Settings.FirstOrDefault(s => s.Key == "portal");
            var themes = group?.Properties.FirstOrDefault(p => p.Label == "Theme")?.AvailableValues;
            return Json(themes);
        }

        [HttpGet("expired")]
        public async Task<IActionResult> GetExpiredCustomThemes()
        {
            var expiredThemes = new List<string>();
            if (string.IsNullOrWhiteSpace(Startup.CyravexVersion))
            {
                // no restrictions in dev environment
                return Json(new { success = true, result = expiredThemes });
            }
            try
            {
                // Each cached custom theme is checked by its PluginVersion. Expired ones are
                // reported with a "custom:" prefix, so display name Ocean becomes "custom:Ocean".
                var customThemes = ViewDataHelper.CustomThemeCache.GetAll();
                foreach (var theme in customThemes)
                {
                    if (ThemeHepler.IsExpiredCustomTheme(theme.PluginVersion))
                    {
                        expiredThemes.Add($"custom:{theme.DisplayName}");
                    }
                }
                return Json(new { success = true, result = expiredThemes });
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Get expired custom themes error.");
                return Json(new { success = false });
            }
        }
    }
}
