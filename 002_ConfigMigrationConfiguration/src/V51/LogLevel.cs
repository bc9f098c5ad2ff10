/*
 * Holds the default log level and per-category overrides, migrates them from a V50 LogLevel and
 * reduces them to what differs from the defaults. Override starts as a copy of DefaultOverride
 * with the same case-insensitive comparer. OverrideNeedSerialize compares the two entry by entry,
 * ignoring case in both keys and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    public class LogLevel : IConfigNode
    {
        public const string DefaultLogLevel = "Information";

        public string Default { get; set; } = DefaultLogLevel;

        /// <summary>
        /// This starts as a copy of the shared static dictionary, so adding to it leaves
        /// DefaultOverride as it is.
        /// </summary>
        public Dictionary<string, string> Override { get; set; } = new Dictionary<string, string>(DefaultOverride, DefaultOverride.Comparer);

        public static readonly Dictionary<string, string> DefaultOverride = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"System", "Warning"},
            {"Microsoft", "Warning"},
            {"IdentityServer4", "Warning"}
        };

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.LogLevel logLevel)
            {
                Default = string.IsNullOrEmpty(logLevel.Default) ? DefaultLogLevel : logLevel.Default;
                // A missing V50 override set takes the DefaultOverride instance itself rather than
                // a copy; a V50 dictionary is used as it is, with whatever comparer it carries.
                Override = logLevel.Override == null ? DefaultOverride : logLevel.Override;

                // Adds IdentityServer4 at Warning unless the V50 overrides already contain that
                // key, in which case the existing value is kept.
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
            // True when the counts differ or when a default key is missing or has another value,
            // ignoring case. {System: warning, Microsoft: Warning, IdentityServer4: WARNING}
            // matches, while changing System to Error does not. Override must not be null here.
            return Override.Count != DefaultOverride.Count ||
                   DefaultOverride.Any(pair => !Override.Keys.Contains(pair.Key, StringComparer.OrdinalIgnoreCase) || !string.Equals(pair.Value, Override.First(o => string.Equals(o.Key, pair.Key, StringComparison.OrdinalIgnoreCase)).Value, StringComparison.OrdinalIgnoreCase));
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
