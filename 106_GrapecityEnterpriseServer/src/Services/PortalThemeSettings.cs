/*
 * Describes a portal theme's colors, dark-mode flag and display name; IsBuildIn starts true, and
 * Extensions holds arbitrary extra values but stays null unless assigned.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public class PortalThemeSettings
    {
        public string Name { get; set; }

        public string ContentBgColor { get; set; }

        public string ContentTextColor { get; set; }

        public bool IsDarkTheme { get; set; }

        public string AccentColor { get; set; }

        public string CustomDisplayName { get; set; }

        public IDictionary<string, object> Extensions { get; set; }

        public bool IsBuildIn { get; set; } = true;
    }
}
