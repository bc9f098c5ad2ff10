/*
 * Carries an export's result URL and verification URL, both set by the constructor and exposed as
 * public fields.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Rendering
{
    public class ExportResultPayload
    {
        public string ResultUrl;
        public string VerificationUrl;
        public ExportResultPayload(string resultUrl, string verificationUrl)
        {
            this.ResultUrl = resultUrl;
            this.VerificationUrl = verificationUrl;
        }
    }
}
