using System;
using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Helpers
{
    /// <summary>
    /// Custom themes are made for a product version; one made for a newer version than the running
    /// product (version.txt beside the server) is out of date, as the theme upload page shows it.
    /// </summary>
    public static class ThemeHepler
    {
        private static readonly Lazy<Version> ProductVersion = new Lazy<Version>(() =>
        {
            var fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "version.txt");
            return File.Exists(fileName) && Version.TryParse(File.ReadAllText(fileName).Trim(), out var version) ? version : null;
        });

        /// <summary>
        /// True when the theme's version is newer than the product's; a product without
        /// version.txt, or a theme without a readable version, counts as not expired.
        /// </summary>
        public static bool IsExpiredCustomTheme(string pluginVersion)
        {
            var productVersion = ProductVersion.Value;
            return productVersion != null
                && Version.TryParse(pluginVersion, out var themeVersion)
                && themeVersion > productVersion;
        }
    }
}
