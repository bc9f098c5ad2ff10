using System.Collections.Generic;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Memory reduction settings, off by default, with a usage limit in MB.
    /// </summary>
    public class ReduceMemoryConfig : IConfigNode
    {
        /// <summary>
        /// With the default set to false, only an explicit true differs from the default.
        /// </summary>
        private const bool DefaultEnabled = false;
        private const int DefaultUsageLimit = 10240;

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // Null counts as false, so a null or false Enabled is written only when UsageLimit is
            // set and not 10240.
            if (!Enabled.HasValue || !Enabled.Value)
            {
                if (!UsageLimit.HasValue)
                    return false;
                return UsageLimit.Value != DefaultUsageLimit;
            }

            return true;
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public IConfigNode Simplize(IConfigNode root)
        {
            var node = new ReduceMemoryConfig();
            // Only true is kept, because null and false both mean disabled.
            node.Enabled = Enabled.HasValue && Enabled.Value ? Enabled : null;
            node.UsageLimit = UsageLimit == DefaultUsageLimit ? null : UsageLimit;
            return node;
        }

        /// <summary>
        /// Generate all the program arguments and environment variables.
        /// </summary>
        /// <returns>All the program arguments and environment variables.</returns>
        public IEnumerable<KeyValuePair<string, string>> GenerateEnvironmentVariables()
        {
            if (Enabled.HasValue)
                yield return new KeyValuePair<string, string>("Enabled", Enabled.Value.ToString());
            if (UsageLimit.HasValue)
                yield return new KeyValuePair<string, string>("UsageLimit", UsageLimit.Value.ToString());
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets true to enable reducing Memory consumption
        /// </summary>
        [DefaultValue(DefaultEnabled)]
        public bool? Enabled { get; set; } = DefaultEnabled;

        /// <summary>
        /// Gets or sets the disk usage to file storage allocation (in MB).
        /// </summary>
        [DefaultValue(DefaultUsageLimit)]
        public int? UsageLimit { get; set; } = DefaultUsageLimit;
    }
}
