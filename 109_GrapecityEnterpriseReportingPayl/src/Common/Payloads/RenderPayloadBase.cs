/*
 * Render options shared by the render payloads. The constructor sets Settings and
 * InteractiveActions to empty instead of null, so readers can enumerate them without a null check.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    using System.Collections.Generic;


    public class RenderPayloadBase
    {
        public RenderPayloadBase()
        {
            this.Settings = new Dictionary<string, string>();
            this.InteractiveActions = new string[0];
        }

        public Dictionary<string, string> Settings { get; set; }
        public string[] InteractiveActions { get; set; }
        public bool SkipEmptyReport { get; set; }
        public int MaxExecLimit { get; set; }
    }
}
