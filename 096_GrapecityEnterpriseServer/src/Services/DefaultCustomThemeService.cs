/*
 * Resolves which portal theme a request should use and builds URLs for theme CSS files.
 * GetThemeSettings walks candidate theme strings in priority order: the request's 'theme' query
 * value, the signed-in user's profile theme fetched through an HTTP loopback GraphQL call, then
 * the configured portal theme. It turns the first one that resolves into PortalThemeSettings, from
 * the static built-in table or the custom theme cache. GenerateThemeFilesUrl uses the same cache
 * to stamp custom theme URLs with their last modification time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Grapecity.Enterprise.Server.Services {
    internal class DefaultCustomThemeService : ICustomThemeService

    {
        private readonly IConfigurationService _configuration;
        private readonly ICustomThemeCache _themeCache;
        private readonly IHttpContextAccessor _accessor;
        private readonly IHttpLoopback _loopback;
        private readonly ILogger<DefaultCustomThemeService> _logger;

        public DefaultCustomThemeService(
            IConfigurationService configuration,
            ICustomThemeCache themeCache,
            IHttpContextAccessor accessor,
            IHttpLoopback loopback,
            ILogger<DefaultCustomThemeService> logger) {
            _configuration = configuration;
            _themeCache = themeCache;
            _accessor = accessor;
            _loopback = loopback;
            _logger = logger;
        }

        private string GenerateUrl(string cssName) {
            return $"api/themefiles/{cssName}";
        }

        /// <summary>
        /// Builds 'api/themefiles/{cssName}' with only the non-empty arguments added as query
        /// values. A theme name outside BuiltInThemeMap that the cache knows also gets t set to its
        /// Modified ticks, so the URL changes whenever that theme is saved again. For example
        /// cssName 'site.css' and themeName 'Ocean' for a cached custom theme give a URL carrying
        /// theme=Ocean and t=&lt;ticks&gt;, while a built-in name such as 'Blue' never gets t.
        /// </summary>
        public string GenerateThemeFilesUrl(string cssName, string themeName, string version, string pluginKey, Dictionary<string, object> context = null) {
            var parameters = new Dictionary<string, string>();
            var isCustomTheme = false;
            if (!string.IsNullOrEmpty(themeName)) {
                parameters.Add("theme", themeName);
                if (!BuiltInThemeMap.Contains(themeName)) {
                    isCustomTheme = true;
                }
            }
            if (!string.IsNullOrEmpty(version)) {
                parameters.Add("version", version);
            }
            if (!string.IsNullOrEmpty(pluginKey)) {
                parameters.Add("plugin", pluginKey);
            }
            //主题文件监控，获取最后修改时间，如果修改了，给文件名增加时间，
            if (isCustomTheme && _themeCache.TryGetValue(themeName, out var theme)) {
                parameters.Add("t", theme.Modified.Ticks.ToString());
            }
            return QueryHelpers.AddQueryString(GenerateUrl(cssName), parameters);
        }

        /// <summary>
        /// GetThemeStrings is lazy, so the profile lookup and its loopback call run only when the
        /// URL value did not resolve. A profile or configuration value with the 'custom:' prefix is
        /// looked up in the cache without its seven-character prefix; other values must parse as a
        /// built-in theme, and only a URL value that is not built-in is then tried as a custom
        /// name. A profile value naming a custom theme without the prefix is therefore passed over.
        /// When nothing resolves, the Default theme is returned.
        /// </summary>
        public PortalThemeSettings GetThemeSettings(Dictionary<string, object> context = null) {
            foreach (var themeString in GetThemeStrings()) {
                var (s, targetIsThemeName) = themeString;
                PortalThemeSettings themeSettings = null;
                if (!targetIsThemeName && s.StartsWith("custom:")) {
                    themeSettings = GetCustomThemeSettings(s.Substring(7));
                }
                //由于允许用户自定义主题名称，则要首先判断是否为自定义主题
                else if (TryParseEnumIgnoreCase(s, out var builtInTheme)) {
                    themeSettings = BuiltInThemes[builtInTheme];
                }
                if (themeSettings == null && targetIsThemeName) {
                    themeSettings = GetCustomThemeSettings(s);
                }
                if (themeSettings != null) {
                    return themeSettings;
                }
            }
            return BuiltInThemes[PortalTheme.Default];
        }
        
        /// <summary>
        /// Hyphens are removed before a case-insensitive parse, so 'dark-forest' gives DarkForest
        /// and 'WARM-LIGHT' gives WarmLight. Enum.TryParse also accepts numeric strings, and the
        /// IsDefined check on the resulting name rejects numbers matching no member, such as '99',
        /// whose ToString is just '99'.
        /// </summary>
        public static bool TryParseEnumIgnoreCase(string value, out PortalTheme result) {
            if (Enum.TryParse(value.Replace("-", ""), true, out result)) {
                if (Enum.IsDefined(typeof(PortalTheme), result.ToString())) {
                    return true;
                }
            }
            return false;
        }

        //支持url指定主题作为预览，支持服务器端自定义主题
        //优先级： theme URL参数指定主题>用户profile主题>配置主题
        private IEnumerable<(string, bool)> GetThemeStrings() {
            // Each tuple holds a candidate string and whether it came from the URL, where it is a
            // bare theme name rather than a settings value that may carry 'custom:'. Only the
            // first 'theme' query value is used.
            if (_accessor != null) {
                var httpContext = _accessor.HttpContext;
                if (httpContext != null) {
                    if (httpContext.Request?.Query != null && httpContext.Request.Query.TryGetValue("theme", out var themeQuery)) {
                        yield return (themeQuery.First(), true);
                    }
                    if (TryGetProfileTheme(httpContext.Request, out var profileTheme)) {
                        yield return (profileTheme, false);
                    }
                }
            }
            // Double quotes around the configured value are trimmed before it is yielded.
            var configTheme = _configuration["portal:portal:theme"];
            if (!string.IsNullOrEmpty(configTheme)) {
                yield return (configTheme.Trim('"'), false);
            }
        }

        /// <summary>
        /// Asks this server's own GraphQL endpoint for the current user's theme, forwarding the
        /// request's Authorization header, and blocks on the result. Any failure, including a
        /// transport error or a response without data.me.theme, is logged and reported as false, so
        /// GetThemeSettings moves on to the configured theme.
        /// </summary>
        private bool TryGetProfileTheme(HttpRequest request, out string profileTheme) {
            profileTheme = null;
            if (request != null) {
                var content = new StringContent("{\"query\":\"query { me { theme } } \"}",
                        Encoding.UTF8, "application/json");
                try {
                    var req = new HttpRequestMessage(HttpMethod.Post, string.Empty) {
                        Headers = {
                            {"Authorization", request.Headers["Authorization"].ToString()}
                        },
                        Content = content,
                        RequestUri = new Uri(new Uri(_loopback.LoopbackUrl, UriKind.Absolute), "api/graphql"),
                    };
                    using (var response = _loopback.SendAsync(req, HttpCompletionOption.ResponseContentRead).Result) {
                        var contentString = response.Content.ReadAsStringAsync().Result;
                        var jsonResult = (JObject)JsonConvert.DeserializeObject(contentString);
                        profileTheme = jsonResult["data"]["me"]["theme"].ToString();
                        return true;
                    }
                }
                catch (Exception e) {
                    _logger.LogError(e, "get user profile theme failed");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the cached theme's variables onto settings named 'custom', with the requested name
        /// as display name; returns null when the cache has no such name, which lets the caller try
        /// the next candidate.
        /// </summary>
        private PortalThemeSettings GetCustomThemeSettings(string themeName) {
            if (_themeCache.TryGetValue(themeName, out var customTheme)) {
                return new PortalThemeSettings {
                    Name = "custom",
                    CustomDisplayName = themeName,
                    IsBuildIn = false,
                    AccentColor = customTheme.ThemeVariables.accent1,
                    ContentBgColor = customTheme.ThemeVariables.content_bg,
                    ContentTextColor = customTheme.ThemeVariables.content_text,
                    IsDarkTheme = customTheme.ThemeVariables.dark_theme
                };
            }
            return null;
        }

        /// <summary>
        /// Ten built-in themes keyed by enum; only DarkForest is marked dark, and Default is the
        /// final fallback of GetThemeSettings.
        /// </summary>
        public static readonly IReadOnlyDictionary<PortalTheme, PortalThemeSettings> BuiltInThemes = new Dictionary<PortalTheme, PortalThemeSettings> {
            {
                PortalTheme.Default, new PortalThemeSettings {
                    Name = "default",
                    AccentColor = "#2A9D8F",
                    ContentBgColor = "#E5E5E5",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.Light, new PortalThemeSettings {
                    Name = "light",
                    AccentColor = "#26A69A",
                    ContentBgColor = "#E5E5E5",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.ARS, new PortalThemeSettings {
                    Name = "ars",
                    AccentColor = "#FB6107",
                    ContentBgColor = "#E5E5E5",
                    ContentTextColor = "#333333",
                }
            }, {
                PortalTheme.Blue, new PortalThemeSettings {
                    Name = "blue",
                    AccentColor = "#336699",
                    ContentBgColor = "#ecf1f5",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.Red, new PortalThemeSettings {
                    Name = "red",
                    AccentColor = "#912f40",
                    ContentBgColor = "#e0ddcf",
                    ContentTextColor = "#1f0b0e"
                }
            }, {
                PortalTheme.Forest, new PortalThemeSettings {
                    Name = "forest",
                    AccentColor = "#5b9279",
                    ContentBgColor = "#e1ebe6",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.DarkForest, new PortalThemeSettings {
                    Name = "dark-forest",
                    AccentColor = "#5b9279",
                    ContentBgColor = "#3e3d3d",
                    ContentTextColor = "#D1D1D1",
                    IsDarkTheme = true
                }
            }, {
                PortalTheme.Green, new PortalThemeSettings {
                    Name = "green",
                    AccentColor = "#2a9d8f",
                    ContentBgColor = "#F5F5F5",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.WarmLight, new PortalThemeSettings {
                    Name = "warm-light",
                    AccentColor = "#682025",
                    ContentBgColor = "#f0eee9",
                    ContentTextColor = "#333333"
                }
            }, {
                PortalTheme.MinimalBlue, new PortalThemeSettings {
                    Name = "minimal-blue",
                    AccentColor = "#00587a",
                    ContentBgColor = "#e0ddcf",
                    ContentTextColor = "#424242"
                }
            }
        };
        
        /// <summary>
        /// Holds the same names as the built-in Name values, compared case-insensitively;
        /// GenerateThemeFilesUrl uses it to decide whether a theme may be custom.
        /// </summary>
        public static HashSet<string> BuiltInThemeMap = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "default",
            "light",
            "ars",
            "blue",
            "red",
            "forest",
            "dark-forest",
            "green",
            "warm-light",
            "minimal-blue"
        };
    }
}
