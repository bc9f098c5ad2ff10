using System.Threading.Tasks;
using Belrovan.Server.ViewData.Models;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.ViewDataUtils
{
    /// <summary>
    /// The theme a portal page is drawn with, resolved like DefaultCustomThemeService.GetThemeSettings:
    /// a "theme" query value first (a built-in theme name, or a custom theme's display name with
    /// or without the "custom:" prefix), then the portal settings' theme (which already carries the
    /// user's personal theme, see PortalInitDataService), then the Default theme. Custom themes are
    /// looked up in ViewDataHelper.CustomThemeCache. Written for the build from the callers in
    /// HomeController and IntegrationController.
    /// </summary>
    public static class ThemeSettings
    {
        /// <param name="isIntegration">The integration page (embedded portal). The resolution is the
        /// same; the flag is kept so the call sites stay as written.</param>
        public static Task<PortalThemeSettings> GetThemeSettingsAsync(PortalSettings portalSettings, string queryTheme, bool isIntegration = false)
        {
            return Task.FromResult(
                Resolve(queryTheme, true)
                ?? Resolve(portalSettings?.Theme?.Trim('"'), false)
                ?? DefaultCustomThemeService.BuiltInThemes[Grapecity.Enterprise.Server.Services.PortalTheme.Default]);
        }

        private static PortalThemeSettings Resolve(string theme, bool mayBeBareCustomName)
        {
            if (string.IsNullOrEmpty(theme))
            {
                return null;
            }
            if (theme.StartsWith("custom:"))
            {
                return Custom(theme.Substring(7));
            }
            if (DefaultCustomThemeService.TryParseEnumIgnoreCase(theme, out var builtIn)
                && DefaultCustomThemeService.BuiltInThemes.TryGetValue(builtIn, out var settings))
            {
                return settings;
            }
            return mayBeBareCustomName ? Custom(theme) : null;
        }

        private static PortalThemeSettings Custom(string name)
        {
            var cache = ViewDataHelper.CustomThemeCache;
            if (cache == null || !cache.TryGetValue(name, out var customTheme))
            {
                return null;
            }
            return new PortalThemeSettings
            {
                Name = "custom",
                CustomDisplayName = name,
                IsBuildIn = false,
                AccentColor = customTheme.ThemeVariables.accent1,
                ContentBgColor = customTheme.ThemeVariables.content_bg,
                ContentTextColor = customTheme.ThemeVariables.content_text,
                IsDarkTheme = customTheme.ThemeVariables.dark_theme
            };
        }
    }
}
