/*
 * Command carrying a file path. Its attribute maps its failures to
 * Server_CanAccessFileCommandResultMessage.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_CanAccessFileCommandResultMessage))]
    internal class Server_CanAccessFileCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string FilePath { get; set; }
    }
}
