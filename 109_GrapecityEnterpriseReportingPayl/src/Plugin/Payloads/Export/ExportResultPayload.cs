/*
 * Outcome of an export: where the result can be fetched and verified, its id, and whether
 * rendering was skipped.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Export
{
    /// <summary>
    /// Export result payload
    /// </summary>
    public class ExportResultPayload
    {
        public string ResultUrl { get; set; }
        public string ResultId { get; set; }
        public string VerificationUrl { get; set; }
        public bool RenderingSkipped { get; set; }

        /// <summary>
        /// Constructs ExportResultPayload
        /// </summary>
        public ExportResultPayload(string resultUrl, string verificationUrl, string resultId, bool renderingSkipped)
        {
            // The constructor takes verificationUrl before resultId, which differs from the
            // property order, so positional calls must follow the parameter list.
            this.ResultUrl = resultUrl;
            this.ResultId = resultId;
            this.VerificationUrl = verificationUrl;
            this.RenderingSkipped = renderingSkipped;
        }
    }
}
