using System.Collections.Generic;
using Grapecity.Enterprise.Server.Services;

namespace Belrovan.Server.ViewData.Models
{
    /// <summary>
    /// The portal plug-in's "portal" settings group as the portal pages get it
    /// (PortalInitDataService binds each saved value onto the member of its value path), plus the
    /// supported languages. Theme is the theme as text: a built-in theme number, a theme name, or
    /// "custom:" and a custom theme's display name.
    /// </summary>
    public class PortalSettings
    {
        public string Theme { get; set; }
        public string DefaultLanguageResource { get; set; }
        public TagsMode DefaultTagsMode { get; set; }
        public bool DisplayEmptyTags { get; set; }
        public string Title { get; set; }
        public string PortalUri { get; set; }
        public string Favicon { get; set; }
        public string LargeLogo { get; set; }
        public string SmallLogo { get; set; }
        public string LoginLogo { get; set; }
        public string LoginImage { get; set; }
        public string LoginTip { get; set; }
        public string Css { get; set; }
        public string Html { get; set; }
        public bool AllowCustomSchedule { get; set; }
        public bool EnableWebPageDocument { get; set; }
        public bool AllowEditPersonalInformation { get; set; }
        public bool AllowEditPersonalTheme { get; set; }
        public bool AllowUrlHideActions { get; set; }
        public bool AllowRoleControlColumn { get; set; }
        public string HideActions { get; set; }
        public string HideDocumentListColumns { get; set; }
        public bool HideWelcomeScreen { get; set; }
        public bool WCAGCompatibility { get; set; }
        public bool AutoDismissNotifications { get; set; }
        public int DurationOfNotifications { get; set; }
        public bool DefaultDocumentViewType { get; set; }
        public bool ShowGlobalTenant { get; set; }
        public bool EnableNewCreationPanel { get; set; }
        public bool EnableDocumentDraft { get; set; }
        public bool EnablePreviewDocumentByTitle { get; set; }
        public DefaultDocumentSortColumn DefaultDocumentSortColumn { get; set; }
        public DefaultDocumentSortType DefaultDocumentSortType { get; set; }
        public List<SupportLanguageDTO> SupportLanguages { get; set; }
    }
}
