namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export
{
    using global::ReportingPayloads.Worker;
    using System.Collections.Generic;

    /// <summary>
    /// Json payload for triggering snapshot export task for scheduling.
    /// </summary>
    public class SchedulingExportPayload:ExportSnapshotPayload
    {
        /// <summary>
        /// These are fields, not properties. System.Text.Json reads them only when field inclusion
        /// is enabled.
        /// </summary>
        public string AllowedClaims;
        public bool IsEmailBody;
        public string SessionId = null;
        public IDictionary<Language, string> UserFunctions { get; set; }
    }
}
