/*
 * Publishes static assets contributed by server plugins. The listing enumerates every plugin's
 * assets with URLs that embed the plugin key and its assembly version, and GetAsset resolves such
 * a URL back to the asset, answering 404 when the key, version or asset name does not match.
 * Embedding the version lets the year-long cache declared on the controller apply to asset content
 * while the listing itself is never stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Grapecity.Enterprise.Server.Plugins;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;


namespace Grapecity.Enterprise.Server.Controllers
{
    public class AssetInfo
    {
        public string Target;
        public string Name;
        public string ContentType;
        public string Url;
        public string PluginKey;
        public string Version;
        public bool Licenseable;
        public bool IsThemeCss;
        public bool OmitOnMobile;
    }

    [AllowAnonymous]
    [Produces("application/json")]
    [Route("api/PluginAssets")]
    [ResponseCache(NoStore = false, Duration = 365 * 24 * 3600 /* 1 year */)]
    public class PluginAssetsController : BaseController<PluginAssetsController>
    {
        /// <summary>
        /// Reads the version of the assembly that defines the plugin's concrete type; this value is
        /// part of every asset URL and is checked again on download.
        /// </summary>
        static System.Version GetAssemblyVersion(IServerPlugin plugin)
        {
            return plugin.GetType().GetTypeInfo().Assembly.GetName().Version;
        }

        /// <summary>
        /// Overrides the class-level year-long cache so clients always fetch the current versions
        /// and URLs.
        /// </summary>
        [HttpGet]
        [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
        [ProducesResponseType(typeof(IEnumerable<AssetInfo>), 200)]
        public IActionResult ListAssets([FromServices] PluginRepository plugins)
        {
            return new JsonResult(ListAssetsInternal(plugins));
        }


        internal static List<AssetInfo> ListAssetsInternal(PluginRepository plugins)
        {
            var assets = plugins
            .SelectMany(plugin => plugin.Module.Assets, (plugin, asset)
                => new AssetInfo
                {
                    PluginKey = plugin.Key,
                    Licenseable = plugin.Module.Licenseable,
                    Target = asset.Target.ToString(),
                    Name = asset.Name,
                    ContentType = asset.ContentType,
                    IsThemeCss = asset.IsThemeCss,
                    OmitOnMobile = asset.OmitOnMobile,
                    Version = GetAssemblyVersion(plugin.Module).ToString(),
                    Url = $"/api/PluginAssets/{plugin.Key}-{GetAssemblyVersion(plugin.Module).ToString()}/{asset.Name}",
                });
            return assets.ToList();
        }

        [HttpGet("{pluginKey}-{asmVersion}/{assetName}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public IActionResult GetAsset(string pluginKey, string asmVersion, string assetName,
            [FromServices] PluginRepository pluginRepository,
            [FromQuery] string theme)
        {
            var plugin = pluginRepository.Modules.FirstOrDefault(p => p.Key == pluginKey);
            if (plugin is null)
            {
                return NotFound("plugin");
            }

            var version = GetAssemblyVersion(plugin).ToString();
            // A URL built for another assembly version gets 404, so an outdated address cannot
            // serve current content under a long-cached URL.
            if (asmVersion != version)
            {
                return NotFound("assembly version");
            }

            var asset = plugin.Assets.FirstOrDefault(a => a.Name == assetName);
            if (asset is null)
            {
                return NotFound("asset");
            }


            // The theme query value is handed to the asset, and a null result is reported as
            // missing css content.
            var stream = asset.GetData(theme);
            if (stream == null)
            {
                return NotFound("css content");
            }
            return File(stream, asset.ContentType, asset.Name);
        }
    }
}
