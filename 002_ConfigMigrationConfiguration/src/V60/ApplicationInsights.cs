/*
 * Carries the Application Insights switch and instrumentation key from the 5.1 node. The section
 * is only worth writing when the switch is on or a non-blank key exists.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    public class ApplicationInsights : IConfigNode
    {
        private const bool DefaultUseApplicationInsights = false;
        private const string DefaultInstrumentationKey = null;

        /// <summary>
        /// XmlSerializer skips a member whose value equals its DefaultValue, so false is not
        /// written.
        /// </summary>
        [DefaultValue(DefaultUseApplicationInsights)]
        public bool? UseApplicationInsights { get; set; } = DefaultUseApplicationInsights;

        [DefaultValue(DefaultInstrumentationKey)]
        public string InstrumentationKey { get; set; }

        /// <summary>
        /// A prevNode that is not a V51.ApplicationInsights leaves the defaults in place, and the
        /// node is still returned rather than null.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            var applicationInsights = prevNode as V51.ApplicationInsights;
            if (applicationInsights != null)
            {
                UseApplicationInsights = applicationInsights.UseApplicationInsights;
                InstrumentationKey = applicationInsights.InstrumentationKey;
            }
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            if (UseApplicationInsights == true) return true;
            if (!string.IsNullOrWhiteSpace(InstrumentationKey)) return true;

            return false;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // false becomes null, while null and true stay as they are. A whitespace-only key
            // becomes null, matching NeedSerialize.
            ApplicationInsights simplizedNode = new ApplicationInsights()
            {
                UseApplicationInsights = UseApplicationInsights == false ? null : UseApplicationInsights,
                InstrumentationKey = string.IsNullOrWhiteSpace(InstrumentationKey) ? null : InstrumentationKey
            };

            return simplizedNode;
        }
    }
}
