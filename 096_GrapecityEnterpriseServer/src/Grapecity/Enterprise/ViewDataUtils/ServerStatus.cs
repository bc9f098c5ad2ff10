using System.Collections.Generic;

namespace Grapecity.Enterprise.ViewDataUtils
{
    /// <summary>
    /// Start-up state of the server shown by the portal pages: whether it is still initializing
    /// ("ServerInitializing" setting) and the messages to show meanwhile.
    /// </summary>
    public class ServerStatus
    {
        public bool ServerInitializing { get; set; }

        public List<string> InfoList { get; set; } = new List<string>();
    }
}
