/*
 * Holds portal-wide settings from the backend and resolves which theme colors a page uses.
 * GetThemeSettingsAsync first tries a requested theme name, then the theme named in the settings,
 * and otherwise falls back to the default built-in theme. Built-in themes come from a fixed table
 * keyed by PortalTheme, and custom themes are looked up by display name through
 * BackendClient.CustomThemeSettingsAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belrovan.Portal.Backend.Models
{
    public class PortalSettings
    {
        public string Theme { get; set; }

        public string Language { get; set; } = null;

        public TagsMode DefaultTagsMode { get; set; } = TagsMode.List;

        public bool DisplayEmptyTags { get; set; } = false;

        public string Title { get; set; } = null;

        public string PortalUri { get; set; } = null;

        public string LargeLogo { get; set; } = null;

        public string SmallLogo { get; set; } = null;

        public string Favicon { get; set; } = null;

        public string LoginLogo { get; set; } = null;

        public string LoginImage { get; set; } = null;

        public bool AllowCustomSchedule { get; set; } = false;

        public bool AllowEditPersonalInformation { get; set; } = false;

        public bool AllowEditPersonalTheme { get; set; } = false;

        public bool AllowUrlHideActions { get; set; } = false;

        public string HideActions { get; set; } = null;

        public string HideDocumentListColumns { get; set; } = null;

        public bool HideWelcomeScreen { get; set; }

        public bool WCAGCompatibility { get; set; } = false;

        public bool AutoDismissNotifications { get; set; }

        public int DurationOfNotifications { get; set; }

        public bool ShowGlobalTenant { get; set; } = false;

        public bool EnableWebPageDocument { get; set; } = false;

        public bool EnableNewCreationPanel { get; set; } = false;
    }
    public class PortalThemeSettings
    {
        public string Name { get; set; }
        public string AccentColor { get; set; }
        public string CustomDisplayName { get; set; }
        public string BackgroundColor { get; set; }
        /// <summary>
        /// True for entries in the built-in table; custom themes are created with false.
        /// </summary>
        public bool IsBuildIn { get; set; } = true;

        /// <summary>
        /// For example, themeQuery "BLUE" is lowercased to "blue" and matches the built-in Blue
        /// entry, while "Ocean" matches no built-in and is then tried as a custom display name.
        /// Without a usable query, settings.Theme "custom:Ocean" looks up "Ocean", and any other
        /// value is parsed as a PortalTheme name ignoring case. Null settings, an unknown name or a
        /// missing custom theme all give the default theme.
        /// </summary>
        public static async Task<PortalThemeSettings> GetThemeSettingsAsync(PortalSettings settings, string themeQuery)
        {
            // The table is rebuilt on every call, so changing a returned object does not affect
            // later calls.
            Dictionary<PortalTheme, PortalThemeSettings> themes = new Dictionary<PortalTheme, PortalThemeSettings>
            {
                {PortalTheme.Default, new PortalThemeSettings{ Name = "default", AccentColor = "#26A69A", BackgroundColor = "#E5E5E5" } },
                {PortalTheme.Light, new PortalThemeSettings{ Name = "light", AccentColor = "#26A69A", BackgroundColor = "#E5E5E5" } },
                {PortalTheme.ARS, new PortalThemeSettings{ Name = "ars", AccentColor = "#FB6107", BackgroundColor = "#E5E5E5" } },
                {PortalTheme.Blue, new PortalThemeSettings{ Name = "blue", AccentColor = "#336699", BackgroundColor = "#ecf1f5" } },
                {PortalTheme.Red, new PortalThemeSettings{ Name = "red", AccentColor = "#912f40", BackgroundColor = "#e0ddcf" }},
                {PortalTheme.Forest, new PortalThemeSettings{ Name = "forest", AccentColor = "#5b9279", BackgroundColor = "#e1ebe6" }},
                {PortalTheme.DarkForest, new PortalThemeSettings{ Name = "dark-forest", AccentColor = "#5b9279", BackgroundColor = "#3e3d3d" }},
                {PortalTheme.Green, new PortalThemeSettings{ Name = "green", AccentColor = "#2a9d8f", BackgroundColor = "#F5F5F5" } },
                {PortalTheme.WarmLight, new PortalThemeSettings{ Name = "warm-light", AccentColor = "#682025", BackgroundColor = "#f0eee9" } },
                {PortalTheme.MinimalBlue, new PortalThemeSettings{ Name = "minimal-blue", AccentColor = "#00587a", BackgroundColor = "#f5f5f5" } },
            };
            var defaultTheme = themes[PortalTheme.Default];
            if (!String.IsNullOrEmpty(themeQuery))
            {
                var queryedTheme = themes.Values.FirstOrDefault(s => s.Name == themeQuery.ToLower());
                if (queryedTheme != null) return queryedTheme;
                var customTheme = await GetCustomThemeSettingsAsync(themeQuery);
                if (customTheme != null) return customTheme;

            }
            if (settings == null) return defaultTheme;
            if (String.IsNullOrEmpty(settings.Theme) || !settings.Theme.StartsWith("custom:"))
            {
                if (TryParseEnumIgnoreCase(typeof(PortalTheme), settings.Theme, out var theme))
                {
                    return themes[(PortalTheme)theme];
                }
                else
                {
                    return defaultTheme;
                }
            }
            else
            {
                // Substring(7) removes the seven-character "custom:" prefix.
                var customTheme = await GetCustomThemeSettingsAsync(settings.Theme.Substring(7));
                return customTheme ?? defaultTheme;
            }
        }

        /// <summary>
        /// Fetches the whole custom theme list from the backend on every call, with no caching
        /// here; a null list counts as empty. Names are compared ignoring case, and when display
        /// names repeat, TryAdd keeps the first. A match becomes a non-built-in theme named
        /// "custom" whose colors come from accent1 and content_bg.
        /// </summary>
        private static async Task<PortalThemeSettings> GetCustomThemeSettingsAsync(string themeName)
        {
            Dictionary<string, Models.CustomThemeSetting> map = new Dictionary<string, Models.CustomThemeSetting>(StringComparer.OrdinalIgnoreCase);
            foreach (var theme in await BackendClient.CustomThemeSettingsAsync() ?? new List<Models.CustomThemeSetting>())
            {
                map.TryAdd(theme.DisplayName, theme);
            }
            if (map.TryGetValue(themeName, out var themeSetting))
            {
                return new PortalThemeSettings
                {
                    Name = "custom",
                    CustomDisplayName = themeName,
                    IsBuildIn = false,
                    AccentColor = themeSetting.ThemeVariables.accent1,
                    BackgroundColor = themeSetting.ThemeVariables.content_bg,
                };
            }

            return null;
        }

        /// <summary>
        /// Enum.TryParse also accepts numbers, so the IsDefined check rejects values outside the
        /// enum. "3" parses to Blue and passes, while "42" parses to 42, whose name "42" is not
        /// defined, so the method returns false.
        /// </summary>
        private static bool TryParseEnumIgnoreCase(Type enumType, string value, out object result)
        {
            result = null;
            if (Enum.TryParse(enumType, value, true, out result) && Enum.IsDefined(enumType, result.ToString()))
            {
                return true;
            }
            return false;
        }
    }

    public enum TagsMode
    {
        List,
        TreeView,
    }

    /// <summary>
    /// Matched against settings.Theme ignoring case, so "darkforest" selects DarkForest and its
    /// "dark-forest" table entry.
    /// </summary>
    public enum PortalTheme
    {
        Default,
        Light,
        ARS,
        Blue,
        Red,
        Forest,
        DarkForest,
        Green,
        WarmLight,
        MinimalBlue
    }

}
