/*
 * Request and response models for plugin settings. A settings payload is a free-form JSON object,
 * paired with a flag telling whether the parent level's settings apply instead. SettingsModel adds
 * the plugin key and settings group key that identify which group the data belongs to.
 */
using Newtonsoft.Json.Linq;

namespace Server.Areas.Admin.Controllers
{
    public class SettingsSetModel
    {
        public bool UseParentSettings { get; set; }
        public JObject Data { get; set; }

        public SettingsSetModel(bool useParentSettings, JObject settingsData)
        {
            UseParentSettings = useParentSettings;
            Data = settingsData;
        }
    }

    /// <summary>
    /// Adds the plugin and group keys to the base payload. The base constructor sets the flag and
    /// data before the keys are assigned.
    /// </summary>
    public class SettingsModel : SettingsSetModel
    {
        public string PluginKey { get; set; }
        public string SettingsGroupKey { get; set; }

        public SettingsModel(string pluginKey, string settingsGroupKey, bool useParentSettings, JObject settingsData)
            : base(useParentSettings, settingsData)
        {
            PluginKey = pluginKey;
            SettingsGroupKey = settingsGroupKey;
        }
    }
}
