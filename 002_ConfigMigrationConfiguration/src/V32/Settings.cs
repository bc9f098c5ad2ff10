/*
 * Holds the V32 global settings and the logging level section nested in them. GlobalSettings
 * migration copies the V31 global fields and builds LogLevel from the same V31 object, because
 * LogLevel reads the old flat LogLevel string. LogLevel keeps a default level plus per-category
 * overrides, and both NeedSerialize and Simplize treat values as default when they match ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V32
{
    // store the Settings sections of all services
    public class GlobalSettings : BasicServiceSettings
    {
        /// <summary>
        /// Required Https redirection
        /// If not specified , applications depending on this will decide by themselves
        /// </summary>
        [DefaultValue(false)]
        public bool? RequireHttps { get; set; } = false;

        public override IConfigNode Simplize(IConfigNode root)
        {
            GlobalSettings node = new GlobalSettings();
            FillObject(root, node);
            // false becomes null; true and null are kept.
            node.RequireHttps = RequireHttps == false ? null : RequireHttps;

            return node;
        }

        /// <summary>
        /// Always true, so the global section is written even when every value is at its default.
        /// </summary>
        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                base.MigrateFromPrevious(prevNode, root);
                var prevSetting = (Configuration.V31.GlobalSettings)prevNode;
                RequireHttps = prevSetting.RequireHttps;
                IdentityServerUrl = prevSetting.IdentityServerUrl;
                Command = prevSetting.Command;
                // Passes the whole V31 settings object, not a nested node. LogLevel casts it to
                // V31 BasicServiceSettings to read its LogLevel string.
                LogLevel = (LogLevel)new LogLevel().MigrateFromPrevious(prevSetting, root);
                TryRestartCount = prevSetting.TryRestartCount;
                EnableHealthCheck = prevSetting.EnableHealthCheck;
                RedirectOutputOfService = prevSetting.RedirectOutputOfService;
                return this;
            }
            return null;
        }
    }

    public class LogLevel : IConfigNode
    {
        public const string DefaultLogLevel = "Information";
        /// <summary>
        /// Shared by every instance as the reference for the default overrides, and its keys match
        /// ignoring case.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultOverride =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "System", "Warning" },
                { "Microsoft", "Warning" }
            };

        public string Default { get; set; } = DefaultLogLevel;
        /// <summary>
        /// Starts as a copy of the static dictionary, so writing to Override on a default instance
        /// leaves DefaultOverride as it is.
        /// </summary>
        public Dictionary<string, string> Override { get; set; } = new Dictionary<string, string>(DefaultOverride, DefaultOverride.Comparer);

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                var prevService = (Configuration.V31.BasicServiceSettings)prevNode;
                // An empty level or "Error" (any case) becomes "Information". For example, "error"
                // gives "Information", and "Debug" stays "Debug".
                Default = (string.IsNullOrEmpty(prevService.LogLevel) || prevService.LogLevel.Equals("Error", StringComparison.OrdinalIgnoreCase)) ? DefaultLogLevel : prevService.LogLevel;
                return this;
            }
            return null;
        }

        private bool OverrideNeedSerialize()
        {
            // True if the entry count differs, or any default key is missing or has another value,
            // all compared ignoring case. For example, {"system": "warning", "Microsoft":
            // "Warning"} gives false, and adding a third entry makes the count 3, which gives
            // true.
            return Override.Count != DefaultOverride.Count ||
                   DefaultOverride.Any(pair => !Override.Keys.Contains(pair.Key, StringComparer.OrdinalIgnoreCase) || 
                                               !string.Equals(pair.Value, Override.First(o => string.Equals(o.Key, pair.Key, StringComparison.OrdinalIgnoreCase)).Value, StringComparison.OrdinalIgnoreCase));
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(Default, DefaultLogLevel, StringComparison.OrdinalIgnoreCase) || OverrideNeedSerialize();
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new LogLevel()
            {
                Default = string.Equals(Default, DefaultLogLevel, StringComparison.OrdinalIgnoreCase) ? null : Default,
                Override = OverrideNeedSerialize() ? Override.ToDictionary(o => o.Key, o => o.Value, StringComparer.OrdinalIgnoreCase) : null
            };
        }
    }
}
