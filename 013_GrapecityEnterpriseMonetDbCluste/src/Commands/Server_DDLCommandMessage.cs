/*
 * Command carrying a command text and a WaitingForLock flag. The attribute ties it to
 * Server_DDLCommandResultMessage for failure results.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_DDLCommandResultMessage))]
    internal class Server_DDLCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string Command { get; set; }

        public bool WaitingForLock { get; set; }
    }
}
