/*
 * Wraps the portal's calls to the backend service at BackendUrl and turns the JSON responses into
 * model objects with Newtonsoft.Json. Plugin asset lists come back with missing versions filled
 * in, and endpoint URLs are normalized. Most read calls turn a failed status or an exception into
 * an empty list or null instead of throwing. PortalSettings also refreshes a shared cache of
 * custom themes keyed by display name. GenerateThemeFilesAPI reads that cache to add a
 * cache-busting stamp to theme stylesheet URLs, and server status is cached once the backend
 * reports it is no longer initializing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Belrovan.Portal.Backend.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Serilog;

namespace Belrovan.Portal.Backend
{
    [SuppressMessage("Security", "SCS0001:Potential HTTP verb tampering found.", Justification = "<Pending>")]
    public static class BackendClient
    {
        /// <summary>
        /// One client serves every call for the life of the process, so per-call headers go on
        /// HttpRequestMessage objects and not on this client.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// PortalSettings replaces this dictionary as a whole through Interlocked.Exchange and
        /// never changes it in place, so GenerateThemeFilesAPI sees either the old dictionary or
        /// the new one. Keys use the default case-sensitive comparer.
        /// </summary>
        private static Dictionary<string, CustomThemeSetting> _customThemeSettingCache = new Dictionary<string, CustomThemeSetting>();
        /// <summary>
        /// Theme names that count as built-in, compared ignoring case. Any other name may be a
        /// custom theme, and GenerateThemeFilesAPI looks it up for a modification stamp.
        /// </summary>
        private static HashSet<string> _builtInThemeMap = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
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
        public static string BackendUrl { get; internal set; }

        /// <summary>
        /// Fetches plugin assets. A non-success status or any exception, including one from a JSON
        /// body of null, yields an empty list.
        /// </summary>
        public static async Task<List<AssetInfo>> Assets()
        {
            try
            {
                using (var result = await _httpClient.GetAsync(BackendUrl + "/pluginassets"))
                {
                    if (!result.IsSuccessStatusCode)
                    {
                        return Enumerable.Empty<AssetInfo>().ToList();
                    }
                    string resultJson = await result.Content.ReadAsStringAsync();
                    var assets = JsonConvert.DeserializeObject<List<AssetInfo>>(resultJson);
                    // for compatibility before 4.19.55
                    foreach (var assetInfo in assets)
                    {
                        if (String.IsNullOrEmpty(assetInfo.Version))
                        {
                            // An asset with no version gets it from its URL folder: PluginKey
                            // "chart" and Url ".../PluginAssets/chart-1.2.3/app.js" give Version
                            // "1.2.3". An asset whose URL does not match keeps its empty version.
                            var regex = new Regex(@"\/PluginAssets\/" + assetInfo.PluginKey + @"\-([0-9\.]+)\/", RegexOptions.IgnoreCase);
                            var match = regex.Match(assetInfo.Url);
                            if (match != null && match.Success && match.Groups.Count > 1)
                            {
                                assetInfo.Version = match.Groups[1].Value;
                            }
                        }
                    }
                    return assets;
                }
            }
            catch
            {
                return Enumerable.Empty<AssetInfo>().ToList();
            }
        }

        public static async Task<List<EndPoint>> EndPoints()
        {
            try
            {
                using (var result = await _httpClient.GetAsync(BackendUrl + "/config/endpoints"))
                {
                    if (!result.IsSuccessStatusCode)
                    {
                        return Enumerable.Empty<EndPoint>().ToList();
                    }
                    string resultJson = await result.Content.ReadAsStringAsync();
                    var endpoints = JsonConvert.DeserializeObject<List<EndPoint>>(resultJson);
                    foreach (var endPoint in endpoints)
                    {
                        FixEndPointUrl(endPoint);
                    }
                    return endpoints;
                }
            }
            catch
            {
                return Enumerable.Empty<EndPoint>().ToList();
            }
        }

        /// <summary>
        /// Asks the backend whether a worker token is valid and forwards the caller's bearer token.
        /// The result is true only when the status is a success and the body parses as true.
        /// Network or JSON errors are not caught here, so they reach the caller.
        /// </summary>
        public static async Task<bool> ValidateWorkerTokens(HttpContext httpContext, string token)
        {
            if (await GetAuthHeader(httpContext) is string authHeader && !String.IsNullOrEmpty(authHeader))
            {
                using (HttpRequestMessage getWorkerTokensMsg = new HttpRequestMessage(HttpMethod.Post, $"{BackendUrl}/schedule/workerTokens/validate"))
                {
                    getWorkerTokensMsg.Headers.Add("Authorization", authHeader);
                    getWorkerTokensMsg.Headers.Add("getCaller", "<GET_CALLER_KEY>");
                    getWorkerTokensMsg.Content = new StringContent(JsonConvert.SerializeObject(token), Encoding.UTF8, "application/json");
                    using (var workerTokensResult = await _httpClient.SendAsync(getWorkerTokensMsg))
                    {
                        if (!workerTokensResult.IsSuccessStatusCode)
                        {
                            return false;
                        }
                        string workerTokensResultJson = await workerTokensResult.Content.ReadAsStringAsync();
                        var result = JsonConvert.DeserializeObject<bool>(workerTokensResultJson);
                        return result;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the Authorization value to forward. An incoming Authorization header wins over
        /// the access_token stored by the authentication handler. "Bearer " is removed and then
        /// added back, so "Bearer abc" stays "Bearer abc" and a bare "abc" becomes "Bearer abc".
        /// The result is null only when there is no HttpContext.
        /// </summary>
        private static async Task<string> GetAuthHeader(HttpContext httpContext)
        {
            if (httpContext != null)
            {
                var rawAccessToken = await httpContext.GetTokenAsync("access_token");
                string accessToken = rawAccessToken;
                if (httpContext.Request.Headers["Authorization"] is var auth && auth.Count > 0)
                {
                    accessToken = auth.First().Replace("Bearer ", "");
                }
                return "Bearer " + accessToken;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the current user's portal settings and passes isAdminPortal as a query value.
        /// Returns null when there is no context, when the status is not a success, or when the
        /// request or parsing fails before the settings are read. Errors are logged instead of
        /// thrown.
        /// </summary>
        public static async Task<PortalSettings> PortalSettings(HttpContext httpContext, bool isAdminPortal = false)
        {
            PortalSettings portalSettings = null;
            try
            {
                if (await GetAuthHeader(httpContext) is string authHeader && !String.IsNullOrEmpty(authHeader))
                {
                    using (HttpRequestMessage getPortalInitDataMsg = new HttpRequestMessage(HttpMethod.Get, $"{BackendUrl}/portalinitdata?isAdminPortal={isAdminPortal}"))
                    {
                        getPortalInitDataMsg.Headers.Add("Authorization", authHeader);
                        using (var portalInitDataResult = await _httpClient.SendAsync(getPortalInitDataMsg))
                        {
                            if (!portalInitDataResult.IsSuccessStatusCode)
                            {
                                return null;
                            }
                            string portalInitDataResultJson = await portalInitDataResult.Content.ReadAsStringAsync();
                            PortalInitData portalInitData = JsonConvert.DeserializeObject<PortalInitData>(portalInitDataResultJson);
                            portalSettings = portalInitData.PortalSetting;
                            // ToDictionary throws when two themes share a display name.
                            // portalSettings is already set at that point, so the settings are
                            // still returned, but the theme cache keeps its previous contents.
                            var customSettingDic = portalInitData.CustomThemeSettings.ToDictionary(p => p.DisplayName);
                            Interlocked.Exchange(ref _customThemeSettingCache, customSettingDic);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Get PortalSettings Error");
            }
            return portalSettings;
        }

        /// <summary>
        /// A non-success status returns null, while an exception returns an empty list, so callers
        /// must handle both.
        /// </summary>
        public static async Task<List<CustomThemeSetting>> CustomThemeSettingsAsync()
        {
            try
            {
                using (var result = await _httpClient.GetAsync(BackendUrl + "/config/customThemes"))
                {
                    if (!result.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    string content = await result.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<CustomThemeSetting>>(content);
                }
            }
            catch
            {
                return Enumerable.Empty<CustomThemeSetting>().ToList();
            }
        }

        /// <summary>
        /// Builds the relative URL of a theme stylesheet and adds only the query values that are
        /// non-empty. For a custom theme found in the cache, "t" holds its modification time in
        /// ticks, so the URL changes whenever the theme is edited. For example, cssName "site.css",
        /// theme "Ocean" and version "2.1" give
        /// "/api/themefiles/site.css?theme=Ocean&amp;version=2.1&amp;t=&lt;ticks&gt;". A built-in
        /// name such as "Blue" never gets "t".
        /// </summary>
        public static string GenerateThemeFilesAPI(string cssName, string themeName, string version, string pluginKey)
        {
            var queryParam = new Dictionary<string, string>();
            bool mayCustomTheme = false;
            if (!String.IsNullOrEmpty(themeName))
            {
                queryParam.Add("theme", themeName);
                if (!_builtInThemeMap.Contains(themeName))
                {
                    mayCustomTheme = true;
                }
            }
            if (!String.IsNullOrEmpty(version))
            {
                queryParam.Add("version", version);
            }
            if (!String.IsNullOrEmpty(pluginKey))
            {
                queryParam.Add("plugin", pluginKey);
            }
            if (mayCustomTheme && _customThemeSettingCache is var cache && cache != null)
            {
                if (cache.TryGetValue(themeName, out var setting))
                {
                    queryParam.Add("t", setting.Modified.Ticks.ToString());
                }
            }

            return QueryHelpers.AddQueryString($"/api/themefiles/{cssName}", queryParam);
        }

        /// <summary>
        /// Holds the first status received after initialization ends. It is set only through
        /// CompareExchange against null, so concurrent calls cannot replace a stored value.
        /// </summary>
        private static ServerStatus serverStatusCache = null;
        /// <summary>
        /// Returns the cached status when one exists. Otherwise it queries the backend on every
        /// call, so callers get live values while ServerInitializing is true. Failures return null
        /// and leave the cache empty.
        /// </summary>
        public static async Task<ServerStatus> GetServerStatus()
        {
            if (serverStatusCache != null)
            {
                return serverStatusCache;
            }
            try
            {
                using (var result = await _httpClient.GetAsync(BackendUrl + "/config/status"))
                {
                    if (!result.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    string content = await result.Content.ReadAsStringAsync();
                    ServerStatus serverStatus = JsonConvert.DeserializeObject<ServerStatus>(content);
                    if (!serverStatus.ServerInitializing)
                    {
                        Interlocked.CompareExchange(ref serverStatusCache, serverStatus, null);
                    }
                    return serverStatus;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Normalizes an endpoint URL in place. "/reports" is kept, "~/reports" loses its tilde and
        /// becomes "/reports", and other values are left unchanged.
        /// </summary>
        internal static void FixEndPointUrl(EndPoint endPoint)
        {
            if (endPoint.Url.StartsWith("/")) return;
            if (endPoint.Url.StartsWith("~/"))
            {
                endPoint.Url = endPoint.Url.Substring(1);
            }
            else
            {
                endPoint.Url ??= "";
            }
        }
    }

    /// <summary>
    /// Shape of the portal init response. The JSON property "PortalSettings" maps onto
    /// PortalSetting.
    /// </summary>
    public class PortalInitData
    {
        [JsonProperty("PortalSettings")]
        public PortalSettings PortalSetting { get; set; }
        public List<CustomThemeSetting> CustomThemeSettings { get; set; }
    }
}
