/*
 * Holds one plugin settings group's stored settings string, optionally scoped to a tenant.
 */
namespace Grapecity.Enterprise.Server.Storage
{
	public class PluginSettingsGroupEntry
	{
		public string PluginKey { get; set; }
		public string SettingsGroupKey { get; set; }
		public string Settings { get; set; }

		public string TenantId { get; set; }
		public bool? UseParentSettings { get; set; }

		public PluginSettingsGroupEntry()
		{
			this.UseParentSettings = false;
		}

		public PluginSettingsGroupEntry(string pluginKey, string settingsGroupKey, string settings, string tenantId = null, bool? useParentSettings = null)
		{
			PluginKey = pluginKey;
			SettingsGroupKey = settingsGroupKey;
			Settings = settings;

			TenantId = tenantId;
			// When omitted, a tenant entry defaults to using parent settings: tenantId "t1" gives
			// true, null gives false.
			UseParentSettings = (useParentSettings == null) ? (tenantId != null) : useParentSettings.Value;
		}
	}
}
