/*
 * Models a custom theme as the backend returns it. DisplayName is the key for theme lookups.
 * accent1 and content_bg in ThemeVariables become the theme's accent and background colors, and
 * Modified supplies the stamp added to theme stylesheet URLs.
 */
using System;

namespace Belrovan.Portal.Backend.Models
{
    public class ThemeVariables
    {
        public bool dark_theme { get; set; }
        public string accent1 { get; set; }
        public string accent2 { get; set; }
        public string content_bg { get; set; }
        public string panels_bg { get; set; }
        public string content_text { get; set; }
        public string text_contrast { get; set; }
        public string nav_bg { get; set; }
        public string nav_text { get; set; }
        public string portal_header_bg { get; set; }
        public string portal_header_text { get; set; }
        public string toolbar_bg { get; set; }
        public string toolbar_text { get; set; }
    }
    public class CustomThemeSetting
    {
        public string PluginVersion { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }

        public ThemeVariables ThemeVariables { get; set; }

        public DateTime Modified { get; set; }
    }
}
