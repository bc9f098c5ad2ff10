using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server.Areas.Admin.Controllers;

namespace Grapecity.Enterprise.Server.Helpers
{
    /// <summary>
    /// Reads and writes one plug-in settings group for the admin settings pages.
    /// Values live in configuration under "plugin:group:valuePath" ("tenantId:plugin:group:valuePath"
    /// for a tenant's own values of a tenant configuration, see DefaultConfigurationService) and are
    /// persisted as a JSON attachment of the group's <see cref="PluginSettingsGroupEntry"/>, the form
    /// AppExtensions.RestorePluginConfiguration reads back on start.
    /// Written for the build from the callers in SettingsController.
    /// </summary>
    public static class SystemSettingHelper
    {
        /// <summary>
        /// The group's current values as seen by <paramref name="user"/> (own tenant values, or the
        /// inherited ones), limited to <paramref name="props"/> when given. Null when the plug-in or
        /// the group does not exist.
        /// </summary>
        public static SettingsModel GetConfigObject(string pluginKey, string settingsGroupKey, string[] props,
            PluginRepository pluginRepository, ClaimsPrincipal user, IStorageSessionFactory sessionFactory,
            IConfigurationService configuration)
        {
            var settingsGroup = pluginRepository.GetModule(pluginKey)?.Settings?.FirstOrDefault(s => s.Key == settingsGroupKey);
            if (settingsGroup == null)
            {
                return null;
            }

            var groupKey = $"{pluginKey}:{settingsGroup.Key}";
            var tenantId = TenantOf(user, configuration, groupKey);
            var useParentSettings = false;
            if (tenantId != null)
            {
                using var session = sessionFactory.OpenSession(Users.LocalAdmin);
                var entry = FindEntry(session, pluginKey, settingsGroup.Key, tenantId);
                // A tenant without its own entry inherits.
                useParentSettings = entry == null || entry.Value.UseParentSettings != false;
            }

            var data = new JObject();
            foreach (var prop in settingsGroup.Properties)
            {
                if (props != null && props.Length > 0 && !props.Contains(prop.ValuePath))
                {
                    continue;
                }
                var key = $"{groupKey}:{prop.ValuePath}";
                var validKey = configuration.GetTheValidKey(key, null, user?.Claims ?? Enumerable.Empty<Claim>());
                var value = configuration.GetSection(validKey).Value;
                if (value == null)
                {
                    continue;
                }
                var deserialized = prop.DeserializePropertyValue(value);
                data[prop.ValuePath] = deserialized == null ? JValue.CreateNull() : JToken.FromObject(deserialized);
            }

            return new SettingsModel(pluginKey, settingsGroup.Key, useParentSettings, data);
        }

        /// <summary>
        /// Saves <paramref name="value"/> for the user's scope: the tenant's own values (or the switch
        /// back to inheriting), or the global values. Properties not in the payload keep their values.
        /// </summary>
        public static void SetConfigObject(string pluginKey, SettingsGroup settingsGroup, SettingsSetModel value,
            ClaimsPrincipal user, IConfigurationService configuration, IStorageSession session)
        {
            var groupKey = $"{pluginKey}:{settingsGroup.Key}";
            var tenantId = TenantOf(user, configuration, groupKey);
            var useParentSettings = tenantId != null && value.UseParentSettings;

            var entry = FindEntry(session, pluginKey, settingsGroup.Key, tenantId);
            var stored = new Dictionary<string, string>();
            if (entry != null)
            {
                if (!string.IsNullOrEmpty(entry.AttachmentId))
                {
                    using var stream = session.GetAttachmentContent(entry);
                    using var reader = new StreamReader(stream, Encoding.UTF8);
                    stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()) ?? stored;
                }
                else if (!string.IsNullOrEmpty(entry.Value.Settings))
                {
                    stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(entry.Value.Settings) ?? stored;
                }
            }

            if (!useParentSettings && value.Data != null)
            {
                var prefix = tenantId == null ? "" : tenantId + ":";
                foreach (var prop in settingsGroup.Properties)
                {
                    if (!value.Data.TryGetValue(prop.ValuePath, out var token))
                    {
                        continue;
                    }
                    var serialized = token == null || token.Type == JTokenType.Null ? null : prop.SerializePropertyValue(token.ToObject<object>());
                    stored[prop.ValuePath] = serialized;
                    // The live configuration is written directly, under the scoped key.
                    configuration.GetSection(prefix + groupKey + ":" + prop.ValuePath).Value = serialized;
                }
            }

            string fileId;
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(stored))))
            {
                fileId = session.UploadAttachment<PluginSettingsGroupEntry>(memoryStream);
            }

            if (entry == null)
            {
                session.Add(new PluginSettingsGroupEntry(pluginKey, settingsGroup.Key, string.Empty, tenantId, useParentSettings), fileId, "Settings added");
            }
            else
            {
                var oldAttachment = entry.AttachmentId;
                entry.Value.Settings = string.Empty;
                entry.Value.UseParentSettings = useParentSettings;
                session.Update(entry, fileId, "Settings modified", true);
                if (!string.IsNullOrEmpty(oldAttachment))
                {
                    session.DeleteAttachmentById<PluginSettingsGroupEntry>(oldAttachment);
                }
            }
            session.ApplyChanges();
        }

        /// <summary>The user's tenant when the group is tenant-scoped and the user is not global; else null.</summary>
        private static string TenantOf(ClaimsPrincipal user, IConfigurationService configuration, string groupKey)
        {
            if (!configuration.IsTenantConfiguration(groupKey))
            {
                return null;
            }
            var tenantId = user?.Claims.FirstOrDefault(c => c.Type.Equals("tenant$Id", StringComparison.OrdinalIgnoreCase))?.Value;
            return string.IsNullOrEmpty(tenantId) || tenantId.IsGlobalTenant() ? null : tenantId;
        }

        private static Envelope<PluginSettingsGroupEntry> FindEntry(IStorageSession session, string pluginKey, string settingsGroupKey, string tenantId)
        {
            return session.Query<PluginSettingsGroupEntry>()
                .Where(p => p.Value.PluginKey == pluginKey && p.Value.SettingsGroupKey == settingsGroupKey)
                .ToList()
                .FirstOrDefault(p => string.IsNullOrEmpty(p.Value.TenantId) ? tenantId == null : p.Value.TenantId == tenantId);
        }
    }
}
