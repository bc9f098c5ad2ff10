namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Export
{
    /// <summary>
    /// Json payload for triggering snapshot rendering task.
    /// </summary>
    public class ExportSnapshotPayload : ExportPayload
    {
        /// <summary>
        /// Gets or sets external resource path.
        /// This is needed to setup external resource fetching for worker.
        /// </summary>
        public string ResourceRootURI { get; set; }
    }
}
