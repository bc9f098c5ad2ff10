/*
 * Exports and imports one settings group of one plugin as a single portable Setting. Export
 * resolves the plugin and its group through the PluginRepository. It then reads each property's
 * stored value from IConfigurationService under "PluginKey:groupKey:ValuePath", deserializes it
 * and gathers the values into one Setting. Import reverses this: each value present in the
 * incoming Setting is serialized, written back into the configuration service and also saved as a
 * JSON attachment on a PluginSettingsGroupEntry record in storage. Validation checks incoming
 * items against the group's property descriptors. Subclasses supply only the plugin and group
 * keys.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    using Grapecity.Enterprise.Server.Plugins;
    using Grapecity.Enterprise.Server.Storage;
    using GrapeCity.Enterprise.Storage.Facade;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    internal abstract class ConfigurationResourceService : ResourceService
    {
        /// <summary>
        /// Error codes returned in import results when the plugin or settings group named by the
        /// subclass cannot be resolved.
        /// </summary>
        protected class ErrorCode
        {
            public const int CannotFoundPlugin = 300001;
            public const int CannotFoundSettingsGroup = 300002;
        }

        /// <summary>
        /// Key of the plugin module whose settings are handled; it is also the first segment of
        /// every configuration key built below.
        /// </summary>
        protected abstract string PluginKey { get; }

        /// <summary>
        /// Key of the settings group inside that plugin; it selects the group from plugin.Settings
        /// and forms the middle segment of configuration keys.
        /// </summary>
        protected abstract string SettingsGroupKey { get; }

        /// <summary>
        /// Reports false for every setting, so an imported configuration group is never treated as
        /// already existing.
        /// </summary>
        public sealed override bool CheckExist(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            return false;
        }

        /// <summary>
        /// Yields at most one Setting, and nothing when the plugin or group is missing or no stored
        /// property passes the filters.
        /// </summary>
        public override IEnumerable<Setting> GetResources(IStorageSession session, IServiceProvider serviceProvider, string[] filters)
        {   
            var pluginManager = GetPluginRepository(serviceProvider);
            var plugin = pluginManager.GetModule(PluginKey);
            if (plugin == null)
            {
                yield break;
            }

            var settingsGroup = plugin.Settings.FirstOrDefault(s => s.Key == this.SettingsGroupKey);
            if (settingsGroup == null)
            {
                yield break;
            }

            // A new random id on each call; the name joins both keys, so plugin "mail" and group
            // "smtp" give "mail-smtp".
            var setting = this.CreateSetting(Guid.NewGuid().ToString(), PluginKey + "-" + SettingsGroupKey, false);
            var settings = serviceProvider.GetService(typeof(IConfigurationService)) as IConfigurationService;
            foreach (var prop in settingsGroup.Properties)
            {
                // Example: PluginKey "mail", group "smtp" and ValuePath "Port" read the key
                // "mail:smtp:Port".
                var value = settings[$"{PluginKey}:{settingsGroup.Key}:{prop.ValuePath}"];
                if (value == null)
                {
                    // 如果没有找到指定设置，跳过该项。
                    continue;
                }

                // A null or empty filter array exports every stored property; otherwise only
                // properties whose ValuePath is listed are exported.
                if (filters == null || filters.Length == 0 || filters.Contains(prop.ValuePath))
                {
                    var deserializedValue = prop.DeserializePropertyValue(value);
                    // TryAdd keeps the first value if two properties share a ValuePath.
                    setting.Items.TryAdd(prop.ValuePath, deserializedValue);
                }
            }

            // A setting with no items would carry nothing to import, so it is not yielded.
            if (setting.Items.Count > 0)
            {
                yield return setting;
            }         
        }

        /// <summary>
        /// Runs synchronously and wraps its result in a completed task; readStream, mappings and
        /// token are not read.
        /// </summary>
        public override Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            var pluginManager = GetPluginRepository(serviceProvider);
            var plugin = pluginManager.GetModule(PluginKey);
            if (plugin == null)
            {
                return Task.FromResult(this.CreateImportResult(false, ErrorCode.CannotFoundPlugin, "custom"));
            }

            var settingsGroup = plugin.Settings.FirstOrDefault(s => s.Key == this.SettingsGroupKey);
            if (settingsGroup == null)
            {
                return Task.FromResult(this.CreateImportResult(false, ErrorCode.CannotFoundSettingsGroup, "custom"));
            }

            // Serialized values keyed by ValuePath; this dictionary becomes the stored JSON
            // attachment, and Add throws if two properties share a ValuePath.
            var updatedValues = new Dictionary<string, string>();
            var settings = serviceProvider.GetService(typeof(IConfigurationService)) as IConfigurationService;
            foreach (var prop in settingsGroup.Properties)
            {
                // Properties absent from the imported setting keep their current configuration
                // value and are left out of the stored JSON.
                if (!setting.Items.TryGetValue(prop.ValuePath, out var val))
                {
                    // 如果导出内容没有指定该项配置， 跳过
                    continue;
                }

                var serializedValue = prop.SerializePropertyValue(val);
                updatedValues.Add(prop.ValuePath, serializedValue);
                // Live configuration is changed here, before the storage record is written.
                settings[$"{PluginKey}:{this.SettingsGroupKey}:{prop.ValuePath}"] = serializedValue;
            }

            // Finds the existing storage record for this plugin and group pair; only the first
            // match is used.
            var env = session.Query<PluginSettingsGroupEntry>().Where(env => env.Value.PluginKey.Equals(this.PluginKey) && env.Value.SettingsGroupKey.Equals(this.SettingsGroupKey)).FirstOrDefault();
            // Settings is left empty because the values travel in the attachment instead.
            var entry = new PluginSettingsGroupEntry() { PluginKey = this.PluginKey, SettingsGroupKey = this.SettingsGroupKey, Settings = String.Empty };
            if (env == null)
            {
                // Example: values {"Port":"25"} are serialized to that JSON text and uploaded as
                // UTF-8 bytes.
                byte[] data = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(updatedValues));
                using var memoryStream = new MemoryStream(data);
                var fileId = session.UploadAttachment<PluginSettingsGroupEntry>(memoryStream);
                session.Add(entry, fileId, "Settings added");
            }
            else
            {
                env.Value.PluginKey = entry.PluginKey;
                env.Value.SettingsGroupKey = entry.SettingsGroupKey;
                env.Value.Settings = "";

                // The old attachment is deleted first so the record refers only to the new upload.
                if (!String.IsNullOrEmpty(env.AttachmentId))
                {
                    session.DeleteAttachmentById<PluginSettingsGroupEntry>(env.AttachmentId);
                }
                
                byte[] data = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(updatedValues));
                using var memoryStream = new MemoryStream(data);
                var fileId = session.UploadAttachment<PluginSettingsGroupEntry>(memoryStream);
                session.Update(env, fileId, "Settings modified", true);
            }

            return Task.FromResult(this.CreateImportResult(true));
        }

        /// <summary>
        /// Returns false at the first failing item and logs the reason when a logger for the
        /// concrete type is registered.
        /// </summary>
        protected sealed override bool ValidateCore(IStorageSession session, IServiceProvider serviceProvider, Setting setting)
        {
            var pluginRepository = this.GetPluginRepository(serviceProvider);
            var plugin = pluginRepository.GetModule(this.PluginKey);
            if (plugin == null)
            {
                return false;
            }

            var settingsGroup = plugin.Settings.FirstOrDefault(s => s.Key == this.SettingsGroupKey);
            if (settingsGroup == null)
            {
                return false;
            }

            // Resolves ILogger<T> for the concrete subclass type; the null-conditional calls below
            // tolerate its absence.
            var logger = serviceProvider.GetService(typeof(ILogger<>).MakeGenericType(this.GetType())) as ILogger;

            // Maps each ValuePath to its descriptor; ToDictionary throws if two properties share a
            // ValuePath.
            var settingsKeys = settingsGroup.Properties.ToDictionary(p => p.ValuePath);
            foreach (var key in setting.Items.Keys)
            {
                if (!settingsKeys.TryGetValue(key, out var propDescriptor))
                {
                    logger?.LogError("unrecognized key: " + key);
                    return false;
                }

                var value = setting.Items[key];
                // Only null counts as unset; an empty string passes this check.
                if (propDescriptor.IsRequired && value == null)
                {
                    logger?.LogError("The key " + key + " is required but value not set");
                    return false;
                }

                // The range is checked only when a bound exists; the value goes through the
                // descriptor's own serializer before being parsed as a double.
                if (propDescriptor.MinValue.HasValue || propDescriptor.MaxValue.HasValue)
                {
                    if (!this.ValidateRange(propDescriptor.SerializePropertyValue, value, propDescriptor.MinValue, propDescriptor.MaxValue))
                    {
                        logger?.LogError($"The key {key}'s value is not in the range ({propDescriptor.MinValue}, {propDescriptor.MaxValue})");
                        return false;
                    }
                }

                // The value is compared case-insensitively with the values, not the keys, of
                // AvailableValues; a non-string value is tested as null.
                if (propDescriptor.Type == "enum" && propDescriptor.AvailableValues != null && propDescriptor.AvailableValues.Count > 0)
                {
                    // 验证枚举值是否合法。
                    var availableValues = propDescriptor.AvailableValues.Values.ToHashSet(StringComparer.OrdinalIgnoreCase);
                    if (!availableValues.Contains(value as string))
                    {
                        logger?.LogError("The key " + key + "'s value is invalid. Acceptable values are " + String.Join(", ", availableValues));
                        return false;
                    }
                }
            }


            return true;
        }

        private PluginRepository GetPluginRepository(IServiceProvider serviceProvider)
        {
            return serviceProvider.GetService(typeof(PluginRepository)) as PluginRepository;
        }

        /// <summary>
        /// Bounds are inclusive, and a missing bound becomes an infinity. Example: min 1, max 65535
        /// and a value serializing to "25" pass, while "abc" fails to parse and returns false.
        /// </summary>
        private bool ValidateRange(Func<object, string> serialize, object value, double? min, double? max)
        {
            if (!double.TryParse(serialize(value), out var doubleValue))
            {
                return false;
            }

            var minValue = min == null ? double.NegativeInfinity : min;
            var maxValue = max == null ? double.PositiveInfinity : max;
            return minValue <= doubleValue && doubleValue <= maxValue;
        }
    }
}
