using System.Collections.Generic;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker
{
    /// <summary>
    /// The "UserContext" reports read in expressions: the user's allowed claims by type.
    /// </summary>
    internal class UserContext : Dictionary<string, object>
    {
        public UserContext(IBackendServer server, string[] languageResourceIds)
        {
            Server = server;
            LanguageResourceIds = languageResourceIds;
        }

        public IBackendServer Server { get; }

        public string[] LanguageResourceIds { get; }
    }
}
