namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports
{
    /// <summary>
    /// Supported report commands
    /// </summary>
    public class ReportCommands
    {
        /// <summary>
        /// Supported command list
        /// </summary>
        public string[] Commands { get; set; }
    }
}
