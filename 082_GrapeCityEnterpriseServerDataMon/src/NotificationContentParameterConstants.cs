/*
 * Lists the placeholder names that notification content may contain and joins them with "|" into a
 * regex alternation such as "dashboardid|dashboardname|…". The Operator placeholder is written as
 * "condition".
 */
using System.Linq;

namespace GrapeCity.Enterprise.Server.DataMonitoring
{
    public static class NotificationContentParameterConstants
    {
        public const string DashboardId = "dashboardid";
        public const string DashboardName = "dashboardname";
        public const string DashboardUrl = "dashboardurl";
        public const string Value = "value";
        public const string Operator = "condition";
        public const string Threshold = "threshold";
        public const string Time = "time";
        public const string Field = "field";
        public const string DataMonitoringName = "datamonitorname";

        /// <summary>
        /// A new placeholder constant is matched only once it is added to this array.
        /// </summary>
        private static readonly string[] _prameters = new string[]{
            DashboardId,
            DashboardName,
            DashboardUrl,
            Value,
            Operator,
            Threshold,
            Time,
            Field,
            DataMonitoringName
        };
        /// <summary>
        /// Built once at type load; each name is plain lowercase letters, so the joined string
        /// needs no escaping.
        /// </summary>
        public static readonly string RegexParameterPattern = string.Join("|", _prameters);
    }
}
