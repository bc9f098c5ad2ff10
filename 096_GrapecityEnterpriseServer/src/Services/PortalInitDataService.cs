/*
 * Builds the start-up data for the portal page from the "portal" module's "portal" settings group.
 * Each property's configured value is deserialized and collected into a JSON object, which is then
 * mapped onto PortalSettings. Supported languages and cached custom themes are attached next.
 * Last, the user's personal theme, when allowed, replaces the configured theme. Null is returned
 * if the module or group is missing.
 */
namespace Grapecity.Enterprise.Server.Services;

using Belrovan.Server.ViewData.Models;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PortalSettings = Belrovan.Server.ViewData.Models.PortalSettings;

public class PortalInitDataService : IPortalInitDataService
{
    private readonly PluginRepository _plugins;
    private readonly IConfigurationService _configuration;
    private readonly IScopedResourceProvider _scopedResourceProvider;
    private readonly ICustomThemeCache _customThemeCache;
    private readonly ISupportLanguageService _supportLanguageService;

    public PortalInitDataService(
        [FromServices] PluginRepository plugins,
        [FromServices] IConfigurationService configuration,
        [FromServices] IScopedResourceProvider scopedResourceProvider,
        [FromServices] ICustomThemeCache customThemeCache,
        [FromServices] ISupportLanguageService supportLanguageService)
    {
        _plugins = plugins;
        _configuration = configuration;
        _scopedResourceProvider = scopedResourceProvider;
        _customThemeCache = customThemeCache;
        _supportLanguageService = supportLanguageService;
    }
    // 用于构建PortalSettings
    public async Task<PortalInitData> GetInitDataAsync(bool isAdminPortal, bool matchCyravexVersion)
    {
        var portal = _plugins.GetModule("portal");
        if (portal == null)
        {
            return null;
        }

        // Only the group keyed "portal" is read, so the configuration keys below all start with
        // "portal:portal:".
        var group = portal.Settings.FirstOrDefault(s => s.Key == "portal");
        if (group == null)
        {
            return null;
        }

        var settingProps = new JObject();
        foreach (var property in group.Properties)
        {
            // For a ValuePath "theme" this reads "portal:portal:theme"; unset values are skipped,
            // so the matching PortalSettings member keeps whatever the deserializer leaves it.
            var value = _configuration[$"portal:{group.Key}:{property.ValuePath}"];
            if (value == null)
            {
                continue;
            }

            var propValue = property.DeserializePropertyValue(value);
            // JObject.Add throws if two properties share a ValuePath.
            settingProps.Add(property.ValuePath, JToken.FromObject(propValue));
        }

        // The JSON round trip maps ValuePath names onto PortalSettings members by name.
        var ini = new PortalInitData()
        {
            PortalSettings = JsonConvert.DeserializeObject<PortalSettings>(settingProps.ToString())
        };

        ini.PortalSettings.SupportLanguages = _supportLanguageService.GetAll().ToList();
        ini.CustomThemeSettings = _customThemeCache.GetAll().ToList();
        var userInfo = await _scopedResourceProvider.GetUserInfoAsync();
        var envelope = userInfo;
        // 先取个人主题设置, 然后客户端根据配置决定是否取
        var personalTheme = UserType.GetTheme(envelope, _configuration, true, ini.CustomThemeSettings, matchCyravexVersion);
        // The admin portal never takes a personal theme, and an empty one keeps the configured
        // theme.
        if (!isAdminPortal && !string.IsNullOrEmpty(personalTheme))
        {
            if (personalTheme.StartsWith("custom:"))
            {
                // Stripping the 7-character "custom:" prefix turns "custom:Ocean" into "Ocean"; it
                // applies only if a cached custom theme has that DisplayName.
                var isCustomTheme = ini.CustomThemeSettings.Any(p => p.DisplayName == personalTheme[7..]);
                if (isCustomTheme)
                {
                    ini.PortalSettings.Theme = personalTheme;
                }
            }
            else
            {
                ini.PortalSettings.Theme = personalTheme;
            }
        }

        return ini;
    }
}

public class PortalInitData
{
    public PortalSettings PortalSettings { get; set; }
    public List<CustomThemeDTO> CustomThemeSettings { get; set; }
}
