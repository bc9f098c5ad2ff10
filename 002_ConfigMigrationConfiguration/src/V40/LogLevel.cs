/*
 * Represents the V40 log level: a default level plus per-category overrides, seeded with three
 * categories set to Warning. Migration copies these from a V32 service node and makes sure the
 * IdentityServer4 override exists. Simplize nulls out whatever still equals the defaults, and
 * NeedSerialize reports whether anything differs from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V40
{
    public class LogLevel : IConfigNode
    {
        public const string DefaultLogLevel = "Information";
        public string Default { get; set; } = DefaultLogLevel;
        /// <summary>
        /// Each instance gets its own copy of the defaults, and the copy keeps the case-insensitive
        /// comparer.
        /// </summary>
        public Dictionary<string, string> Override { get; set; } = new Dictionary<string, string>(DefaultOverride, DefaultOverride.Comparer);
        public static readonly Dictionary<string, string> DefaultOverride = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"System", "Warning" },
            {"Microsoft", "Warning" },
            {"IdentityServer4", "Warning" }
        };
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                var service = prevNode as V32.BasicServiceSettings;
                Default = string.IsNullOrEmpty(service.LogLevel?.Default) ? DefaultLogLevel : service.LogLevel.Default;
                Override = service.LogLevel?.Override == null ? DefaultOverride : new Dictionary<string, string>(service.LogLevel.Override, service.LogLevel.Override.Comparer);
                // The entry is added only when missing, so a value carried over from the old file
                // is kept.
                if (!Override.TryGetValue("IdentityServer4", out _))
                {
                    Override.Add("IdentityServer4", "Warning");
                }
                return this;
            }
            return null;
        }
        private bool OverrideNeedSerialize()
        {
            // True when the counts differ, or when any default key is missing or holds another
            // value, ignoring case in both keys and values. For example, System=Warning,
            // Microsoft=Warning, IdentityServer4=Warning gives false, while Microsoft=Information
            // gives true.
            return Override.Count != DefaultOverride.Count || DefaultOverride.Any(pair => !Override.Keys.Contains(pair.Key, StringComparer.OrdinalIgnoreCase) || !string.Equals(pair.Value, Override.First(o => string.Equals(o.Key, pair.Key, StringComparison.OrdinalIgnoreCase)).Value, StringComparison.OrdinalIgnoreCase));
        }
        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(Default, DefaultLogLevel, StringComparison.OrdinalIgnoreCase) || OverrideNeedSerialize();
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
