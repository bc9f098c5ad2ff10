/*
 * Keeps one nullable collector flag that defaults to true. Migration ignores the previous node and
 * always yields a fresh default instance.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V50
{
    public class Metrics : IConfigNode
    {
        [DefaultValue(DefaultEnableCollector)]
        public bool? EnableCollector { get; set; } = DefaultEnableCollector;
        private const bool DefaultEnableCollector = true;
        
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return new Metrics();
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // A null flag is not equal to true, so null counts as a change just as false does.
            return EnableCollector != DefaultEnableCollector;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Metrics
            {
                EnableCollector = EnableCollector == DefaultEnableCollector ? null : EnableCollector
            };
        }
    }
}
