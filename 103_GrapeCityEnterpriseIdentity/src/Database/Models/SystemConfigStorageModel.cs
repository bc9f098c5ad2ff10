namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// System configuration as read from its four tenant-setting groups; any group may be null.
    /// </summary>
    public class SystemConfigModel : BaseStorageModel<SystemConfigBizModel>
    {
        public SystemConfigPreferences Preferences { get; set; }

        public SystemConfigCustomView CustomView { get; set; }

        public SystemConfigSecuritySettings SecuritySettings { get; set; }

        public SystemConfigViewDecorations ViewDecorations { get; set; }

        /// <inheritdoc />
        public override SystemConfigBizModel ToBizModel()
        {
            return new SystemConfigBizModel
            {
                CompanyName = Preferences?.CompanyName,
                SysIcon = Preferences?.SysIcon,
                ShowGlobalTenant = Preferences?.ShowGlobalTenant,
                Logo = ViewDecorations?.Logo,
                BgImage = ViewDecorations?.BgImage,
                LoginPageTip = CustomView?.LoginPageTip,
                Css = CustomView?.Css,
                Html = CustomView?.Html,
                PasswordPolicy = SecuritySettings?.PasswordPolicy,
                LockedTime = SecuritySettings?.LockedTime,
                AllowUserResetPassword = SecuritySettings?.AllowUserResetPassword,
                DefaultCookieLifetime = SecuritySettings?.DefaultCookieLifetime,
                CookieLifetimeForRememberLogin = SecuritySettings?.CookieLifetimeForRememberLogin
            };
        }
    }
}
