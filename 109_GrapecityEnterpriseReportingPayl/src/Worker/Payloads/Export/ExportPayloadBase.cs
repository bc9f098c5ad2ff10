namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;

    /// <summary>
    /// Derives from RenderPayload, so exports carry the same parameters and settings as rendering.
    /// </summary>
    public class ExportPayloadBase : RenderPayload
    {
        /// <summary>
        /// Gets or sets extension of to be exported report file. 
        /// </summary>
        public string ExportFormat { get; set; }
    }
}
