/*
 * A report info option. It is nullable, so an absent value stays distinct from false.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports
{
    using Worker.Payloads;

    public class InfoPayload
    {
        public bool? SkipParameterValues { get; set; }
    }
}
