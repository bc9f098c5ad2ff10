/*
 * Defines the keys, default values and data shapes of system-wide configuration. Settings are
 * addressed by a plugin key and a settings group key, and each group key has its own class holding
 * that group's values. SystemConfigBizModel gathers the fields of all groups into one flat object
 * whose nullable members can stay unset. GetDefaultCompanyName chooses the default name from the
 * current identity region.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GrapeCity.Enterprise.Identity;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public static class SystemConfigConsts
    {
        /// <summary>
        /// This name is public, while the two region-specific defaults below can only be reached
        /// through GetDefaultCompanyName.
        /// </summary>
        public const string OldDefaultCompanyName = "Identity Service";
        private const string EnDefaultCompanyName = "Cyravex Enterprise";
        private const string CnDefaultCompanyName = "Cyravex";

        // First key.
        public const string PluginKeySystemConfig = "SystemConfig";

        // Second key.
        public const string SettingsGroupKeySecuritySettings = "SecuritySettings";
        public const string SettingsGroupKeyCustomView = "CustomView";
        public const string SettingsGroupKeyViewDecorations = "ViewDecorations";
        public const string SettingsGroupKeyPreferences = "Preferences";
        public const string SettingsGroupKeyCnProductSettingsRevised = "ProductSettingsRevised";

        #region default values

        public const int DefaultLockTimeCN = 5;
        public const int DefaultLockTimeEN = 60;

        public const int DefaultCookieLifetime = 0;
        public const int DefaultCookieLifetimeBefore = 14;
        public const int DefaultCookieLifetimeForRememberLogin = 14;
        public const int DefaultCookieLifetimeForRememberLoginBefore = 30;

        public static string GetDefaultCompanyName()
        {
            // Only IdentityRegion.US gets the English default; every other region value falls
            // through to the other name.
            return IdentityRegionHolder.IdentityRegion == IdentityRegion.US ? EnDefaultCompanyName : CnDefaultCompanyName;
        }

        #endregion
    }

    public class SystemConfigSecuritySettings
    {
        public PasswordPolicy PasswordPolicy { get; set; }

        public int LockedTime { get; set; }

        public bool AllowUserResetPassword { get; set; }

        /// <summary>
        /// These two are nullable, so a stored group can leave the cookie lifetimes unset.
        /// LockedTime and AllowUserResetPassword always hold a value.
        /// </summary>
        public int? DefaultCookieLifetime { get; set; }

        public int? CookieLifetimeForRememberLogin { get; set; }
    }

    public class SystemConfigViewDecorations
    {
        public string Logo { get; set; }
        public string BgImage { get; set; }
    }

    public class SystemConfigPreferences
    {
        public string CompanyName { get; set; }
        public string SysIcon { get; set; }
        public bool ShowGlobalTenant { get; set; }
    }

    public class SystemConfigCustomView
    {
        public string LoginPageTip { get; set; }
        public string Css { get; set; }
        public string Html { get; set; }
    }

    /// <summary>
    /// Every value-typed member here is nullable, so null can mean a field was not given, as
    /// distinct from false or 0. Strings are null when unset in the same way.
    /// </summary>
    public class SystemConfigBizModel
    {
        // Preferences
        public string CompanyName { get; set; }
        public string SysIcon { get; set; }

        // View decorations
        public string Logo { get; set; }

        public string BgImage { get; set; }

        // Security strategy
        public PasswordPolicy? PasswordPolicy { get; set; }

        public int? LockedTime { get; set; }

        // Custom view
        public string LoginPageTip { get; set; }
        public string Css { get; set; }
        public string Html { get; set; }
        public bool? AllowUserResetPassword { get; set; }
        public bool? ShowGlobalTenant { get; set; }
        public int? DefaultCookieLifetime { get; set; }
        public int? CookieLifetimeForRememberLogin { get; set; }
    }
}
