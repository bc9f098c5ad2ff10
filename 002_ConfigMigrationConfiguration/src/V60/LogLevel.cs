using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Logging levels for 6.0: a default level plus per-source overrides, all compared ignoring
    /// case.
    /// </summary>
    public class LogLevel : IConfigNode
    {
        /// <summary>
        /// Default log level.
        /// </summary>
        public const string DefaultLogLevel = "Information";

        /// <summary>
        /// Default log level override.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultOverride =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                { "System", "Warning" },
                { "Microsoft", "Warning" },
                { "IdentityServer4", "Warning" }
            };

        /// <summary>
        /// Gets or sets defines the default level of logging.
        /// Allowed values: Trace, Debug, Information, Warning, Error, Critical, None.
        /// </summary>
        public string Default { get; set; } = DefaultLogLevel;

        /// <summary>
        /// Gets or sets the custom log level that will override Default for each logging source.
        /// </summary>
        public Dictionary<string, string> Override { get; set; }

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // The old Override dictionary is shared by reference and not copied.
            if (prevNode is V51.LogLevel oldObj)
            {
                Default = oldObj.Default;
                Override = oldObj.Override;
                return this;
            }

            return null;
        }

        /// <summary>
        /// Check if the override needs to be serialized.
        /// </summary>
        /// <returns>True if the override needs to be serialized.</returns>
        private bool OverrideNeedSerialize()
        {
            // A null Override counts as default. Otherwise it is kept when its count differs or
            // any default key is missing or has another level. Example: {System: Warning,
            // Microsoft: Warning, IdentityServer4: Warning} in any casing is not written.
            return Override != null && (Override.Count != DefaultOverride.Count ||
                                        DefaultOverride.Any(pair =>
                                            !Override.Keys.Contains(pair.Key, System.StringComparer.OrdinalIgnoreCase) ||
                                            !string.Equals(pair.Value, Override.First(o => string.Equals(o.Key, pair.Key, System.StringComparison.OrdinalIgnoreCase)).Value,
                                                System.StringComparison.OrdinalIgnoreCase)));
        }
        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // The node is written when either the default level or the overrides differ from the
            // built-in values.
            return !string.Equals(Default, DefaultLogLevel, System.StringComparison.OrdinalIgnoreCase)
                || OverrideNeedSerialize();
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public IConfigNode Simplize(IConfigNode root)
        {
            // The override is copied into a new case-insensitive dictionary, so the slim node
            // neither shares nor loses the comparer.
            return new LogLevel
            {
                Default = string.Equals(Default, DefaultLogLevel, System.StringComparison.OrdinalIgnoreCase)
                    ? null
                    : Default,
                Override = OverrideNeedSerialize()
                    ? Override.ToDictionary(o => o.Key, o => o.Value, System.StringComparer.OrdinalIgnoreCase)
                    : null
            };
        }
    }
}
