/*
 * Static helpers used by views. Init must run once with the service provider before
 * CustomThemeCache or Assets are read. GetPortalSettingsAsync fetches portal init data and swaps
 * in a new custom-theme map keyed by display name. GenerateThemeFilesAPI reads that map to add a
 * modification timestamp to custom theme URLs, and GetServerStatus reads the initializing flag
 * from configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Belrovan.Server.ViewData.Models;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.ViewDataUtils
{
	public class ViewDataHelper
	{
		public static ICustomThemeCache CustomThemeCache { get; private set; }

		public static List<AssetInfo> Assets { get; private set; }

		private static Dictionary<string, CustomThemeDTO> _customThemeSettingCache = new Dictionary<string, CustomThemeDTO>();
		/// <summary>
		/// Matched case-insensitively; any theme name not listed here is treated as custom and may
		/// get a cache-busting timestamp.
		/// </summary>
		private static HashSet<string> _builtInThemeMap = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "default", "light", "ars", "blue", "red", "forest", "dark-forest", "green", "warm-light", "minimal-blue" };

		public class ReportPermissionsOptions
		{
			public bool allowExport { get; set; }
			public bool allowPrint { get; set; }
		}

		public static void Init(IServiceProvider provider)
		{
			CustomThemeCache = provider.GetRequiredService<ICustomThemeCache>();
			var pluginRepository = provider.GetRequiredService<PluginRepository>();
			Assets = PluginAssetsController.ListAssetsInternal(pluginRepository);
		}

		/// <summary>
		/// Empty arguments are left out of the query. Example: ("app.css", "blue", "1.0", null)
		/// gives /api/themefiles/app.css?theme=blue&amp;version=1.0. A custom theme found in the
		/// cache also gets t set to the Ticks of its Modified time.
		/// </summary>
		public static string GenerateThemeFilesAPI(string cssName, string themeName, string version, string pluginKey)
		{
			var queryParams = new Dictionary<string, string>();
			var isCustomerTheme = false;
			if (!String.IsNullOrEmpty(themeName))
			{
				queryParams.Add("theme", themeName);
				if (!_builtInThemeMap.Contains(themeName))
					isCustomerTheme = true;
			}
			if (!String.IsNullOrEmpty(version))
			{
				queryParams.Add("version", version);
			}
			if (!String.IsNullOrEmpty(pluginKey))
			{
				queryParams.Add("plugin", pluginKey);
			}
			//处理主题缓存，防止主题更新后css没有刷新cdn的文件缓存
			CustomThemeDTO customTheme;
			// The cache lookup uses the dictionary's default case-sensitive comparer on display
			// name, while the built-in check above ignores case.
			if (isCustomerTheme && _customThemeSettingCache != null && _customThemeSettingCache.TryGetValue(themeName, out customTheme))
			{
				queryParams.Add("t", customTheme.Modified.Ticks.ToString());
			}
			return QueryHelpers.AddQueryString($"/api/themefiles/{cssName}", queryParams);
		}

		public static ServerStatus GetServerStatus(IConfiguration configuration)
		{
			var result = new ServerStatus();

			// A missing or unparsable value leaves serverInitializing false.
			bool.TryParse(configuration["ServerInitializing"] ?? String.Empty, out var serverInitializing);
			result.ServerInitializing = serverInitializing;

			return result;
		}

		public static async Task<PortalSettings> GetPortalSettingsAsync(IPortalInitDataService portalInitDataService, bool isAdminPortal = false, bool mathCyravexVersion = true)
		{
			var initData = await portalInitDataService.GetInitDataAsync(isAdminPortal, mathCyravexVersion);
			// update _customThemeSettingCache
			var cache = initData.CustomThemeSettings.ToDictionary(p => p.DisplayName);
			// Replacing the whole dictionary in one exchange, rather than editing it in place,
			// means concurrent GenerateThemeFilesAPI calls see either the complete old map or the
			// complete new one.
			Interlocked.Exchange(ref _customThemeSettingCache, cache);

			return initData.PortalSettings;
		}
	}
}
