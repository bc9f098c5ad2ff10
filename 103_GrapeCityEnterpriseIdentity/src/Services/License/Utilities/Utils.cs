using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Services.License.Utilities
{
    /// <summary>
    /// The items a licence can grant: the platform's own, and each licensed module with its document
    /// count item (the names the server reads: "Datasource", "DataMonitoring", "&lt;module&gt;_documents").
    /// </summary>
    internal static class Utils
    {
        internal static readonly string[] _platformItems = { "data", "Datasource" };

        internal static readonly Dictionary<string, string[]> _moduleItems = new Dictionary<string, string[]>
        {
            { "dashboards", new[] { "dashboards_documents" } },
            { "reports", new[] { "reports_documents" } },
            { "dataMonitoring", new[] { "DataMonitoring" } },
        };

        /// <summary>
        /// Name of the concurrent users item of a module.
        /// </summary>
        internal static string ConcurrenceItem(string module) => module + "_concurrence";
    }
}
