/*
 * Worker-side report info request: a claims string plus a nullable skip flag, where null stays
 * distinct from false.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports
{
    public class InfoPayload
    {
        public string AllowedClaims { get; set; }
        public bool? SkipParameterValues { get; set; }
    }
}
