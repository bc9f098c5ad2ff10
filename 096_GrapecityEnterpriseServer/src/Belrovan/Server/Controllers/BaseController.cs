using System.Collections.Generic;
using System.Linq;
using Belrovan.Server.ViewData.Models;
using Grapecity.Enterprise.Server;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Server.Controllers
{
    /// <summary>
    /// Base of the portal page controllers: the server's base controller plus the view data every
    /// portal page sets from the portal settings (favicon, logos, edition, avatar menu).
    /// </summary>
    public abstract class BaseController<T> : Grapecity.Enterprise.Server.BaseController<T> where T : BaseController<T>
    {
        /// <summary>
        /// The server's path base ("" or "/name"), put in front of redirect addresses.
        /// </summary>
        protected readonly string _pathBase;

        protected BaseController(IConfiguration config) : base(config)
        {
            _pathBase = ServicesExtensions.PathBase ?? string.Empty;
        }

        /// <summary>
        /// Only "/favicon-white.ico" is kept; any other value gives the default "/favicon".
        /// </summary>
        protected void SetFavicon(PortalSettings portalSettings)
        {
            ViewBag.Favicon = portalSettings?.Favicon == "/favicon-white.ico" ? _pathBase + "/favicon-white.ico" : _pathBase + "/favicon";
        }

        protected void SetLogos(PortalSettings portalSettings)
        {
            ViewBag.LargeLogo = portalSettings?.LargeLogo;
            ViewBag.SmallLogo = portalSettings?.SmallLogo;
            ViewBag.LoginLogo = portalSettings?.LoginLogo;
            ViewBag.LoginImage = portalSettings?.LoginImage;
        }

        /// <summary>
        /// The product edition in lower case ("zh", "en"), empty when not configured.
        /// </summary>
        protected void SetEdition()
        {
            ViewBag.Edition = _config?[ConfigurationKeys.ProductEdition]?.ToLower() ?? string.Empty;
        }

        /// <summary>
        /// The avatar menu is hidden when the request asks for it; otherwise it shows.
        /// </summary>
        protected void SetHideAvatarMenu(PortalSettings portalSettings, bool? hideAvatarMenu = null)
        {
            ViewBag.HideAvatarMenu = hideAvatarMenu ?? false;
        }

        /// <summary>
        /// The welcome screen's links: the "WelcomeURLSettings" configuration section as
        /// name/address pairs (empty when not configured).
        /// </summary>
        protected Dictionary<string, string> GetWelcomeUrlSettings()
        {
            return _config?.GetSection("WelcomeURLSettings").GetChildren().ToDictionary(s => s.Key, s => s.Value)
                ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Removes line feeds from a multi-line setting, so "a,\nb" gives "a,b".
        /// </summary>
        protected static string RemoveLineFeed(string text)
        {
            return text?.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
    }
}
