using System;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.Helpers
{
    /// <summary>
    /// What the server tells from a request's path and User-Agent: whether it asks for a portal
    /// page, whether the browser can run the portal (Internet Explorer cannot), and whether it is a
    /// desktop or a mobile device.
    /// </summary>
    public static class BrowserDetectionHelper
    {
        private static readonly string[] NonPagePrefixes = { "/api", "/internalapi", "/admin/api", "/system/api", "/connect", "/graphiql", "/dashboardnode" };

        private static readonly string[] MobileMarkers = { "Mobi", "Android", "iPhone", "iPad", "iPod", "Windows Phone" };

        /// <summary>
        /// A page request: not an API or identity endpoint and not a file (no extension in the last
        /// segment), and not the browser-not-supported page itself.
        /// </summary>
        public static bool IsRequestAppPage(PathString path)
        {
            var value = path.Value ?? "/";
            if (NonPagePrefixes.Any(prefix => value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                || value.EndsWith("/browsernotsupported", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var lastSegment = value.Substring(value.LastIndexOf('/') + 1);
            return !lastSegment.Contains('.');
        }

        /// <summary>
        /// Internet Explorer (MSIE, Trident) is not supported; every other browser is.
        /// </summary>
        public static bool IsSupportedBrowser(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
            {
                return true;
            }
            return userAgent.IndexOf("MSIE", StringComparison.OrdinalIgnoreCase) < 0
                && userAgent.IndexOf("Trident/", StringComparison.OrdinalIgnoreCase) < 0;
        }

        public static bool IsDesktopAgent(string userAgent)
        {
            return string.IsNullOrEmpty(userAgent)
                || !MobileMarkers.Any(marker => userAgent.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
