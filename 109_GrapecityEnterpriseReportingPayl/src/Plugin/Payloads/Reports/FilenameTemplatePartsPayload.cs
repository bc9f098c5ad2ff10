namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports
{
    /// <summary>
    /// Filename template parts payload
    /// </summary>
    public class FilenameTemplatePartsPayload
    {
        /// <summary>
        /// Filename template part list
        /// </summary>
        public string[] FilenameTemplateParts { get; set; }
    }
}
