namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    /// <summary>
    /// Payload to pass to worker for rendering report.
    /// </summary>
    public class RenderSnapshotPayload : RenderPayload
    {
        /// <summary>
        /// Gets or sets external resource path.
        /// This is needed to setup external resource fetching for worker.
        /// </summary>
        public string ResourceRootURI { get; set; }
    }
}
