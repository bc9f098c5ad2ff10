using System.Collections.Generic;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Disk clean-up thresholds in MB; clean-up is on by default.
    /// </summary>
    public class CleanUpDiskConfig : IConfigNode
    {
        /// <summary>
        /// With the default set to true, only an explicit false differs from the default.
        /// </summary>
        private const bool DefaultEnabled = true;
        private const int DefaultTempFileLimit = 5120;
        private const int DefaultFreeDiskSpaceLimit = 10240;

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
            // Null or true Enabled counts as default, and so does a null limit.
            if (!Enabled.HasValue || Enabled.Value)
            {
                if (!TempFileLimit.HasValue || TempFileLimit.Value == DefaultTempFileLimit)
                {
                    if (!FreeDiskSpaceLimit.HasValue)
                        return false;
                    // Example: a FreeDiskSpaceLimit of 10240 returns false here, while 8192
                    // returns true.
                    return FreeDiskSpaceLimit.Value != DefaultFreeDiskSpaceLimit;
                }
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
            var node = new CleanUpDiskConfig();
            // Only false is kept, because null and true both mean enabled.
            node.Enabled = Enabled.HasValue && !Enabled.Value ? Enabled : null;
            node.TempFileLimit = TempFileLimit == DefaultTempFileLimit ? null : TempFileLimit;
            node.FreeDiskSpaceLimit = FreeDiskSpaceLimit == DefaultFreeDiskSpaceLimit ? null : FreeDiskSpaceLimit;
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
            if (TempFileLimit.HasValue)
                yield return new KeyValuePair<string, string>("TempFileLimit", TempFileLimit.Value.ToString());
            if (FreeDiskSpaceLimit.HasValue)
                yield return new KeyValuePair<string, string>("FreeDiskSpaceLimit", FreeDiskSpaceLimit.Value.ToString());
        }

        /// <summary>
        /// Gets or sets a value indicating whether sets false to disable cleaning up.
        /// </summary>
        [DefaultValue(DefaultEnabled)]
        public bool? Enabled { get; set; } = DefaultEnabled;

        /// <summary>
        /// Gets or sets the size of Temp Files directory limit (in MB).
        /// </summary>
        [DefaultValue(DefaultTempFileLimit)]
        public int? TempFileLimit { get; set; } = DefaultTempFileLimit;

        /// <summary>
        /// Gets or sets the available disk space limit (in MB).
        /// </summary>
        [DefaultValue(DefaultFreeDiskSpaceLimit)]
        public int? FreeDiskSpaceLimit { get; set; } = DefaultFreeDiskSpaceLimit;
    }
}
