namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
    using System.Collections.Generic;
    using global::ReportingPayloads.Worker;

    public class ExportPayload : ExportPayloadBase
    {
        /// <summary>
        /// Gets or sets time claims allowed time for rendering report i.e Integer array of viewerId,username,groups
        /// expressed as seconds from 1970-01-01T00:00:00Z
        /// </summary>
        public string AllowedClaims { get; set; }
        /// <summary>
        /// Same shape as the render payload's UserFunctions: one string per Language, and null when
        /// omitted from the JSON.
        /// </summary>
        public IDictionary<Language, string> UserFunctions { get; set; }
     }
}
