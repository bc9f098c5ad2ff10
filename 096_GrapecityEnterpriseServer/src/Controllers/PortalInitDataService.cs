/*
 * Builds the startup payload for the portal front end from the portal plugin's settings, the
 * cached custom themes and the current user's preferences. GetInitDataAsync reads each declared
 * property of the plugin's "portal" settings group from configuration and converts the stored text
 * with that property's own deserializer. It collects the results into a JSON object keyed by value
 * path and deserializes that object into PortalSetting. It then attaches every cached custom theme
 * and sets the user's language. Outside the admin portal, it also lets the user's own theme
 * replace the configured one.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Portal;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Controllers
{
    public class PortalInitDataService : IPortalInitDataService
    {
        private readonly PluginRepository _plugins;
        private readonly IConfigurationService _configuration;
        private readonly IStorageSession _storageSession;
        private readonly ICustomThemeCache _customThemeCache;

        public PortalInitDataService(
            [FromServices] PluginRepository plugins,
            [FromServices] IConfigurationService configuration,
            [FromServices] IStorageSession storageSession,
            [FromServices] ICustomThemeCache customThemeCache)
        {
            _plugins = plugins;
            _configuration = configuration;
            _storageSession = storageSession;
            _customThemeCache = customThemeCache;
        }

        /// <summary>
        /// Returns null when the portal plugin or its "portal" settings group is absent. Otherwise
        /// it returns an object whose PortalSetting is created even when no values are configured,
        /// with unset properties left at their defaults.
        /// </summary>
        public async Task<PortalInitData> GetInitDataAsync(bool isAdminPortal)
        {
            var portalModle = _plugins.GetModule("portal");
            if (portalModle == null) return null;

            var portalSettingGroup = portalModle.Settings.FirstOrDefault(s => s.Key == "portal");
            if (portalSettingGroup == null) return null;

            var jsonObj = new JObject();
            foreach (var property in portalSettingGroup.Properties)
            {
                // The key joins the fixed "portal" section, the group key and the value path, so a
                // property with ValuePath Theme is read from portal:portal:Theme. Unset properties
                // are skipped.
                var value = _configuration[$"portal:{portalSettingGroup.Key}:{property.ValuePath}"];
                if (value == null) continue;
                var propertyValue = property.DeserializePropertyValue(value);
                // Value paths become JSON property names, so they must match PortalSetting
                // property names for a value to land there. Json.NET ignores names that match no
                // property by default.
                jsonObj.Add(property.ValuePath, JToken.FromObject(propertyValue));
            }

            var initData = new PortalInitData()
            {
                PortalSetting = JsonConvert.DeserializeObject<PortalSetting>(jsonObj.ToString())
            };

            //also put custom theme into it.
            initData.CustomThemeSettings = _customThemeCache.GetAll().ToList();

            //getOwnTheme.
            var personalUser = await UserType.GetUserInfoAsync(_storageSession);
            // Language is applied for both portals. The personal theme is only used in the
            // non-admin branch below.
            var personalTheme = UserType.GetTheme(personalUser, _configuration, true);
            initData.PortalSetting.Language = UserType.GetUserLanguage(_configuration, personalUser);
           
            //overwrite theme.
            if (!isAdminPortal && !string.IsNullOrEmpty(personalTheme))
            {
                // A custom theme is stored as "custom:" plus a display name, and the prefix is 7
                // characters. So "custom:Ocean" is checked against a cached theme named Ocean, and
                // if none exists the configured theme is kept.
                if (personalTheme.StartsWith("custom:"))
                {
                    //check whether custom theme is there.
                    if (initData.CustomThemeSettings.Any(p => p.DisplayName == personalTheme.Substring(7)))
                        initData.PortalSetting.Theme = personalTheme;
                }
                else
                {
                    initData.PortalSetting.Theme = personalTheme;
                }
            }

            return initData;
        }
    }
    /// <summary>
    /// Response body of the init endpoint: the resolved settings plus the full list of cached
    /// custom themes.
    /// </summary>
    public class PortalInitData
    {
        public PortalSetting PortalSetting { get; set; }

        public List<CustomThemeDTO> CustomThemeSettings { get; set; }
    }

    #region 跟前端的属性对齐 公用部分不要修改
    /// <summary>
    /// Target type for the JSON built from configuration. Each property is filled only when a
    /// setting whose value path matches its name has a stored value.
    /// </summary>
    public class PortalSetting
    {
        public string Theme { get; set; }
        public string Language { get; set; }

        //tags
        public TagsMode DefaultTagsMode { get; set; }
        public bool DisplayEmptyTags { get; set; }

        //navigation
        public string Title { get; set; }

        // Portal URI
        public string PortalUri { get; set; }
        public string LargeLogo { get; set; }
        public string SmallLogo { get; set; }
        public string Favicon { get; set; }
        public string LoginLogo { get; set; }
        public string LoginImage { get; set; }

        //创建日程
        public bool AllowCustomSchedule { get; set; }
        public bool AllowEditPersonalInformation { get; set; }
        public bool AllowEditPersonalTheme { get; set; }

        //hide-actions
        public bool AllowUrlHideActions { get; set; }
        public string HideActions { get; set; }

        //document list columns
        public string HideDocumentListColumns { get; set; }

        //welcome-screen
        public bool HideWelcomeScreen { get; set; }

        // 无障碍设计  WCAG(Web Content Accessibility Guidelines)是 W3C 的 Web 内容无障碍指南
        public bool WCAGCompatibility { get; set; }

        // 自动消失的提示信息
        public bool AutoDismissNotifications { get; set; }
        public int DurationOfNotifications { get; set; }

        // 显示全局Tenant
        public bool ShowGlobalTenant { get; set; }

        // 启用网页文档的新建功能
        public bool EnableWebPageDocument { get; set; }

        // 启用新的新建菜单面板
        public bool EnableNewCreationPanel { get; set; }
    }
    #endregion
}
