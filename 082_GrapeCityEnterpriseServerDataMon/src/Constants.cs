/*
 * Holds shared values for the data monitoring plugin: its plugin key, schema version, preview
 * path, email channel name, accepted comparison operators and error message endings.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.DataMonitoring
{
    public static class Constants
    {
        public const string DATA_MONITORING_PLUGIN_KEY = "dataMonitoring";
        public const string SchemaVersion = "1";
        public const string DashboardPreviewUrl = "/dashboards/view/";
        public const string EmailChannelName = "Email";
        /// <summary>
        /// Checking whether an operator is supported is an exact string match against these five
        /// symbols.
        /// </summary>
        public static readonly HashSet<string> SupportedOperations = new HashSet<string> { ">", "<", "=", ">=", "<=" };
        public static readonly List<string> NeedSimplifiedErrorMessageEndings = new List<string> { "Learn more at", "The server response was:" };
    }
}
