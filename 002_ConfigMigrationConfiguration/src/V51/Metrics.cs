/*
 * Switches metrics collection, which is on by default. NeedSerialize is true only for an explicit
 * false. Simplize nulls an explicit true and keeps false or null as they are. MigrateFromPrevious
 * copies the V50 value, null included.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V51
{
    public class Metrics : IConfigNode
    {
        private const bool DefaultEnableCollector = true;

        [DefaultValue(DefaultEnableCollector)]
        public bool? EnableCollector { get; set; } = DefaultEnableCollector;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.Metrics metrics)
            {
                EnableCollector = metrics.EnableCollector;

                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            if (EnableCollector.HasValue)
            {
                return !EnableCollector.Value;
            }
            else
            {
                return false;
            }
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Metrics()
            {
                EnableCollector = (EnableCollector.HasValue && EnableCollector.Value == DefaultEnableCollector) ? null : EnableCollector,
            };
        }
    }
}
