using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Toggle for collecting runtime metrics, on by default.
    /// </summary>
    public class Metrics : IConfigNode
    {
        /// <summary>
        /// Default EnableCollector value.
        /// </summary>
        private const bool DefaultEnableCollector = true;

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.Metrics oldObj)
            {
                // A null old value stays null; it is read as the default and is not written.
                EnableCollector = oldObj.EnableCollector;
                return this;
            }

            // Null signals that the previous node was of another type.
            return null;
        }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // Only an explicit false is written, because null and true both mean collecting.
            return EnableCollector.HasValue && !EnableCollector.Value;
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public IConfigNode Simplize(IConfigNode root)
        {
            // Null stays null, because null is not equal to true.
            return new Metrics { EnableCollector = EnableCollector == DefaultEnableCollector ? null : EnableCollector };
        }

        /// <summary>
        /// Gets or sets a value indicating whether system collects general system-level metrics, including CPU, memory, garbage collection, and other runtime stats.
        /// </summary>
        [DefaultValue(DefaultEnableCollector)]
        public bool? EnableCollector { get; set; } = DefaultEnableCollector;
    }
}
