/*
 * Splits the dashboards plugin's single stored configuration into separate viewer and designer
 * settings groups. UpdateSetting loads the entry keyed "dashboards"/"dashboardsConfiguration",
 * reads its attachment as a flat JSON object of string values, and sorts the keys using the static
 * key sets. Viewer keys and designer keys each go to a new entry with its own uploaded attachment,
 * and the original entry is rewritten to keep every key that is in neither set. GetViewerSettings
 * also makes sure contextMenuActions includes "addMonitor". The Add and Update calls are staged on
 * the session and committed by one ApplyChanges call.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;
using System.Text;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils.ConfigurationUtils
{
    public class V5_1_To_V6_0
    {
        /// <summary>
        /// Membership is case-sensitive because the sets use the default string comparer, so a
        /// stored key must match these spellings exactly.
        /// </summary>
        public static HashSet<string> ViewerKeys = new HashSet<string>()
        {
            "defaultViewer",
            "enablePdfExport",
            "clickAction",
            "contextMenuActions",
            "containerFilterScope"
        };

        public static HashSet<string> DesignerKeys = new HashSet<string>()
        {
            "showWizard"
        };

        public static HashSet<string> CommonKeys = new HashSet<string>()
        {
            "maxAggregatedDataPoints",
            "enableDeveloperMode",
            "notInIframeByDefaultForCertifiedVisuals"
        };

        public static void UpdateSetting(IStorageSession session)
        {
            // Takes the first entry that matches both keys; with no match, the method stages
            // nothing and never calls ApplyChanges.
            var configurationAttachment = session.Query<PluginSettingsGroupEntry>().Where(env => env.Value.PluginKey.Equals("dashboards") && env.Value.SettingsGroupKey.Equals("dashboardsConfiguration")).FirstOrDefault();

            if (configurationAttachment != null)
            {
                using (var settingStream = session.GetAttachmentContent(configurationAttachment))
                {
                    using (var sr = new StreamReader(settingStream))
                    {
                        var setting = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(setting))
                        {
                            Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(setting);

                            // A default KeyValuePair has a null Key, so null here means no key
                            // belongs to the viewer or designer set. The method then returns
                            // before staging anything, which also makes a second run on an already
                            // split configuration do nothing.
                            if (dict.FirstOrDefault(s => DesignerKeys.Contains(s.Key) || ViewerKeys.Contains(s.Key)).Key == null)
                            {
                                return;
                            }

                            // The viewer and designer sets share no keys, and the common filter
                            // excludes both, so every key lands in exactly one of the three
                            // dictionaries.
                            var commonSettings = GetCommonSettings(dict);
                            var viewerSetting = GetViewerSettings(dict, ViewerKeys);
                            var designerSetting = GetSettings(dict, DesignerKeys);

                            // Each new settings group keeps its data in the uploaded attachment
                            // and leaves Settings empty.
                            if (viewerSetting.Count > 0)
                            {
                                var v = ConvertSettingToBytes(viewerSetting);
                                using (var ms = new MemoryStream(v))
                                {
                                    var attachmentId = session.UploadAttachment<PluginSettingsGroupEntry>(ms);
                                    session.Add(new PluginSettingsGroupEntry()
                                    {
                                        PluginKey = "dashboards",
                                        SettingsGroupKey = "dashboardsViewerConfiguration",
                                        Settings = string.Empty
                                    }, attachmentId, "Update Dashboard Viewer Setting From 5.1 To 6.0");
                                }

                            }

                            if (designerSetting.Count > 0)
                            {
                                var d = ConvertSettingToBytes(designerSetting);
                                using (var ms = new MemoryStream(d))
                                {
                                    var attachmentId = session.UploadAttachment<PluginSettingsGroupEntry>(ms);
                                    session.Add(new PluginSettingsGroupEntry()
                                    {
                                        PluginKey = "dashboards",
                                        SettingsGroupKey = "dashboardsDesignerConfiguration",
                                        Settings = string.Empty
                                    }, attachmentId, "Update Dashboard Viewer Setting From 5.1 To 6.0");
                                }
                            }


                            // After the early return, at least one key went to the viewer or
                            // designer group, so this holds and the original entry is rewritten
                            // with only the common keys.
                            if (commonSettings.Count < dict.Count)
                            {
                                var m = ConvertSettingToBytes(commonSettings);
                                using (var ms = new MemoryStream(m))
                                {
                                    string attachmentId = session.UploadAttachment<PluginSettingsGroupEntry>(ms);
                                    session.Update(configurationAttachment, attachmentId, "Remove Dashboard Common Setting From 5.1 To 6.0", true);
                                }
                            }

                            session.ApplyChanges();
                        }
                    }
                }
            }
        }
        public static byte[] ConvertSettingToBytes(Dictionary<string, string> setting)
        {
            // Produces a flat JSON object such as {"showWizard":"true"}; Encoding.UTF8.GetBytes
            // writes no byte-order mark.
            var json = JsonConvert.SerializeObject(setting);
            return Encoding.UTF8.GetBytes(json);
        }

        public static Dictionary<string, string> GetSettings(Dictionary<string, string> settings, HashSet<string> keys)
        {
            // Builds a new dictionary, so later edits to the result, as in GetViewerSettings,
            // leave the input untouched.
            return settings.Where(s => keys.Contains(s.Key)).ToDictionary(s => s.Key, s => s.Value);
        }

        public static Dictionary<string, string> GetCommonSettings(Dictionary<string, string> settings)
        {
            return settings.Where(s => !ViewerKeys.Contains(s.Key) && !DesignerKeys.Contains(s.Key)).ToDictionary(s => s.Key, s => s.Value);
        }

        public static Dictionary<string, string> GetViewerSettings(Dictionary<string, string> settings, HashSet<string> viewerKeys)
        {
            var keySettings = GetSettings(settings, viewerKeys);
            if (keySettings == null)
            {
                return null;
            }

            // A missing key leaves contextMenuActions null, and a null or empty value returns the
            // viewer settings unchanged.
            keySettings.TryGetValue("contextMenuActions", out string contextMenuActions);

            if (string.IsNullOrEmpty(contextMenuActions))
            {
                return keySettings;
            }

            // The value is itself a JSON array stored as a string: ["a","b"] becomes
            // ["a","b","addMonitor"] and is serialized back under the same key, while an array
            // that already holds "addMonitor" is left as is.
            var contextMenuActionsArr = JsonConvert.DeserializeObject<List<String>>(contextMenuActions);
            if (contextMenuActionsArr.Contains("addMonitor"))
            {
                return keySettings;
            }
            contextMenuActionsArr.Add("addMonitor");
            keySettings["contextMenuActions"] = JsonConvert.SerializeObject(contextMenuActionsArr);

            return keySettings;
        }
    }
}
