/*
 * Holds the default log level and the per-category overrides, filled from the previous settings'
 * LogLevel during migration. NeedSerialize and Simplize both compare against DefaultLogLevel and
 * DefaultOverride, ignoring case. Because of that, the simplified copy keeps only the values that
 * differ from those defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    public class LogLevel : IConfigNode
    {
        public const string DefaultLogLevel = "Information";

        public static readonly Dictionary<string, string> DefaultOverride =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"System", "Warning"},
                {"Microsoft", "Warning"},
                {"IdentityServer4", "Warning"}
            };


        public string Default { get; set; } = DefaultLogLevel;

        /// <summary>
        /// Starts out as a copy of DefaultOverride, so adding a key here leaves the default as it
        /// is.
        /// </summary>
        public Dictionary<string, string> Override { get; set; } = new Dictionary<string, string>(DefaultOverride, DefaultOverride.Comparer);

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                // Any other node type throws an invalid cast exception here.
                var prev = (BasicServiceSettings) prevNode;
                // An empty or missing previous default falls back to Information.
                Default = string.IsNullOrEmpty(prev.LogLevel?.Default) ? DefaultLogLevel : prev.LogLevel.Default;
                Override = prev.LogLevel?.Override == null ? DefaultOverride : prev.LogLevel.Override;
                // The key check uses the comparer of whichever dictionary was just assigned. A
                // missing IdentityServer4 entry is added as Warning.
                if (!Override.TryGetValue("IdentityServer4", out _))
                    Override.Add("IdentityServer4", "Warning");
                return this;
            }

            return null;
        }

        private bool OverrideNeedSerialize()
        {
            // True when the counts differ, a default key is missing, or a default key's value
            // differs ignoring case. For example, the same three keys with Microsoft set to
            // Information gives true, while a lowercase "warning" still counts as the default.
            return Override.Count != DefaultOverride.Count || DefaultOverride.Any(pair =>
                !Override.Keys.Contains(pair.Key, StringComparer.OrdinalIgnoreCase) || 
                !string.Equals(pair.Value, Override.First(o => string.Equals(o.Key, pair.Key, StringComparison.OrdinalIgnoreCase)).Value, StringComparison.OrdinalIgnoreCase));
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(Default, DefaultLogLevel, StringComparison.OrdinalIgnoreCase) ||
                   OverrideNeedSerialize();
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new LogLevel
            {
                Default = string.Equals(Default, DefaultLogLevel, StringComparison.OrdinalIgnoreCase) ? null : Default,
                Override = OverrideNeedSerialize() ? Override.ToDictionary(o => o.Key, o => o.Value, StringComparer.OrdinalIgnoreCase) : null
            };
        }
    }
}
