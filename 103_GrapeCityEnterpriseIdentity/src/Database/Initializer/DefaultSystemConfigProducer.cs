/*
 * Produces the four default SystemConfig rows: Preferences, ViewDecorations, SecuritySettings and
 * CustomView. Each row is a TenantSettingModel with a null first argument, "SystemConfig", a key
 * and a JSON-serialized settings object. Images are read from embedded resources under "images"
 * and embedded as base64 data URIs. The identity region decides the logo, the background image and
 * the lock time, and it is read when Produce runs.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class DefaultSystemConfigProducer : IStorageProducer<TenantSettingModel>
    {
        /// <summary>
        /// Opens the named embedded resource from the "images" folder and returns its bytes as
        /// base64 text through Util.Stream2Base64String. It is called once for each of the three
        /// images.
        /// </summary>
        private string GetImageBase64String(string imgName)
        {
            var fi = EmbedResources.GetResourceStream("images", imgName);
            return Util.Stream2Base64String(fi);
        }

        public IEnumerable<TenantSettingModel> Produce()
        {
            var iconFileName = "icon.ico";

            var iconMINEType = "image/x-icon";

            var logoFileName = "logo.png";

            var logoMINEType = "image/png";

            var bgimageFileName = "bgimage.jpg";

            var bgimageMINEType = "image/jpg";

            // The two region checks are independent, and a region can match at most one of them.
            // US swaps the background to bgimage-en.jpg, CN swaps the logo to
            // small-logo-white.png, and any other region keeps the defaults.
            if (IdentityRegionHolder.IdentityRegion is IdentityRegion.US)
            {
                bgimageFileName = "bgimage-en.jpg";
            }

            if (IdentityRegionHolder.IdentityRegion is IdentityRegion.CN)
            {
                logoFileName = "small-logo-white.png";
            }

            // The MIME type is prefixed onto the base64 text, for example
            // "data:image/x-icon;base64," followed by the icon bytes, so the value can be used
            // directly as an image URI.
            var iconImg = $"data:{iconMINEType};base64,{GetImageBase64String(iconFileName)}";

            var logoImg = $"data:{logoMINEType};base64,{GetImageBase64String(logoFileName)}";

            var bgimageImg = $"data:{bgimageMINEType};base64,{GetImageBase64String(bgimageFileName)}";

            var preferencesItem = new SystemConfigPreferences
            {
                CompanyName = SystemConfigConsts.GetDefaultCompanyName(),

                SysIcon = iconImg,

                ShowGlobalTenant = false
            };

            var viewDecorationsItem = new SystemConfigViewDecorations
            {
                Logo = logoImg,

                BgImage = bgimageImg,
            };

            // LockedTime is 5 for CN and 60 for every other region. DefaultCookieLifetime is 0 and
            // CookieLifetimeForRememberLogin is 14 in all regions.
            var securitySettingsItem = new SystemConfigSecuritySettings
            {
                PasswordPolicy = PasswordPolicy.WeakPasswordPolicy,

                LockedTime = IdentityRegionHolder.IdentityRegion is IdentityRegion.CN ? 5 : 60, 

                AllowUserResetPassword = false,

                DefaultCookieLifetime = 0,

                CookieLifetimeForRememberLogin = 14,
            };

            var customViewItem = new SystemConfigCustomView
            {
                LoginPageTip = null,

                Css = null,

                Html = null
            };

            // Newtonsoft's default settings keep null properties, so CustomView is stored with
            // LoginPageTip, Css and Html written as JSON nulls.
            var items = new[]
            {
                new TenantSettingModel(null, "SystemConfig", "Preferences", JsonConvert.SerializeObject(preferencesItem)),

                new TenantSettingModel(null, "SystemConfig", "ViewDecorations", JsonConvert.SerializeObject(viewDecorationsItem)),

                new TenantSettingModel(null, "SystemConfig", "SecuritySettings", JsonConvert.SerializeObject(securitySettingsItem)),

                new TenantSettingModel(null, "SystemConfig", "CustomView", JsonConvert.SerializeObject(customViewItem))
            };

            return items;
        }
    }
}
