using System.Collections.Generic;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Service maintenance timing, with nested disk clean-up and memory reduction settings, also
    /// exported as environment variables.
    /// </summary>
    public class MaintenanceConfig : IConfigNode
    {
        /// <summary>
        /// Interval is in seconds, so 60 means one minute.
        /// </summary>
        private const int DefaultInterval = 60;
        /// <summary>
        /// Reset interval is in minutes.
        /// </summary>
        private const int DefaultAutomaticReset = 10;
        /// <summary>
        /// Limit in seconds; 1800 is thirty minutes.
        /// </summary>
        private const int DefaultAcceptableMaintenanceInterval = 1800;

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // There is nothing to take over from 5.1, so the current values, usually the defaults,
            // are kept whatever prevNode is.
            return this;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // A null value counts as default. The node is written as soon as any scalar differs,
            // or either child reports that it needs writing.
            if (!Interval.HasValue || Interval.Value == DefaultInterval)
            {
                if (!AutomaticReset.HasValue || AutomaticReset.Value == DefaultAutomaticReset)
                {
                    if (!AcceptableMaintenanceInterval.HasValue ||
                        AcceptableMaintenanceInterval.Value == DefaultAcceptableMaintenanceInterval)
                    {
                        // The child checks run only when all three scalars are default or null. A
                        // null child counts as not needing to be written.
                        if (CleanUpDiskConfig is not { } cleanUpDiskConfig || !cleanUpDiskConfig.NeedSerialize(root))
                            return ReduceMemoryConfig is { } reduceMemoryConfig && reduceMemoryConfig.NeedSerialize(root);
                    }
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
            var node = new MaintenanceConfig();
            // Null stays null, because comparing null with an int is false.
            node.Interval = Interval == DefaultInterval ? null : Interval;
            node.AutomaticReset = AutomaticReset == DefaultAutomaticReset ? null : AutomaticReset;
            node.AcceptableMaintenanceInterval = AcceptableMaintenanceInterval == DefaultAcceptableMaintenanceInterval
                ? null
                : AcceptableMaintenanceInterval;
            // Each child is simplified only when it would be written, so a default child is
            // omitted entirely.
            node.CleanUpDiskConfig = CleanUpDiskConfig is { } cleanUpDiskConfig && cleanUpDiskConfig.NeedSerialize(root)
                ? (CleanUpDiskConfig)cleanUpDiskConfig.Simplize(root)
                : null;
            node.ReduceMemoryConfig = ReduceMemoryConfig is { } reduceMemoryConfig && reduceMemoryConfig.NeedSerialize(root)
                ? (ReduceMemoryConfig)reduceMemoryConfig.Simplize(root)
                : null;
            return node;
        }

        /// <summary>
        /// Generate all the program arguments and environment variables.
        /// </summary>
        /// <returns>All the program arguments and environment variables.</returns>
        public IEnumerable<KeyValuePair<string, string>> GenerateEnvironmentVariables()
        {
            // Only values that have been set are exported, so a null lets the service apply its
            // own default.
            if (Interval.HasValue)
                yield return new KeyValuePair<string, string>("Interval", Interval.Value.ToString());
            if (AutomaticReset.HasValue)
                yield return new KeyValuePair<string, string>("AutomaticReset", AutomaticReset.Value.ToString());
            if (AcceptableMaintenanceInterval.HasValue)
                yield return new KeyValuePair<string, string>("AcceptableMaintenanceInterval",
                    AcceptableMaintenanceInterval.Value.ToString());

            if (CleanUpDiskConfig is { } cleanUpDiskConfig)
            {
                foreach (var pair in cleanUpDiskConfig.GenerateEnvironmentVariables())
                {
                    // Child keys get the child's name and a colon as a prefix. Example: Enabled
                    // becomes CleanUpDiskConfig:Enabled.
                    yield return new KeyValuePair<string, string>($"CleanUpDiskConfig:{pair.Key}", pair.Value);
                }
            }
            if (ReduceMemoryConfig is { } reduceMemoryConfig)
            {
                foreach (var pair in reduceMemoryConfig.GenerateEnvironmentVariables())
                {
                    yield return new KeyValuePair<string, string>($"ReduceMemoryConfig:{pair.Key}",
                        pair.Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maintenance interval can only be configured with integer values (in second)
        /// and Default value is 60s(1min)
        /// </summary>
        [DefaultValue(DefaultInterval)]
        public int? Interval { get; set; } = DefaultInterval;

        /// <summary>
        /// Gets or sets the maintenance thread daemon reset interval,Default value is 10min.
        /// If the maintenance task lasts for a long time, the thread will be reset according the interval.
        /// Time can be configured with integer values (in minute), Minimum interval is (3 + Interval) mins
        /// </summary>
        [DefaultValue(DefaultAutomaticReset)]
        public int? AutomaticReset { get; set; } = DefaultAutomaticReset;

        /// <summary>
        /// Gets or sets the acceptable maintenance task execution interval in seconds,if the maintenance task lasts for a long time
        /// compare to this interval,an error will be logged.
        /// </summary>
        [DefaultValue(DefaultAcceptableMaintenanceInterval)]
        public int? AcceptableMaintenanceInterval { get; set; } = DefaultAcceptableMaintenanceInterval;

        /// <summary>
        /// Gets or sets the config for how to clean up disk space.
        /// </summary>
        public CleanUpDiskConfig CleanUpDiskConfig { get; set; } = new CleanUpDiskConfig();

        /// <summary>
        /// Gets or sets the config for how to reduce memory consumption.
        /// </summary>
        public ReduceMemoryConfig ReduceMemoryConfig { get; set; } = new ReduceMemoryConfig();
    }
}
