namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Rendering
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
    using System.Collections.Generic;
    using global::ReportingPayloads.Worker;

    /// <summary>
    /// Payload to pass to worker for rendering report.
    /// </summary>
    public class RenderPayloadWithClaims : RenderPayload
    {
        /// <summary>
        /// Gets or sets time claims allowed time for rendering report i.e Integer array of viewerId,username,groups
        /// expressed as seconds from 1970-01-01T00:00:00Z
        /// </summary>
        public string AllowedClaims { get; set; }
        /// <summary>
        /// Keyed by Language, so it holds at most one string per language. It is null when the
        /// sender omits it.
        /// </summary>
        public IDictionary<Language, string> UserFunctions { get; set; }
    }
}
