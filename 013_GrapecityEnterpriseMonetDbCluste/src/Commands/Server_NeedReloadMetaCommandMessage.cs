/*
 * Command carrying a ForceReloadOn actor reference next to the shared fields. Its failure result
 * type is Server_NeedReloadMetaCommandResultMessage.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_NeedReloadMetaCommandResultMessage))]
    internal class Server_NeedReloadMetaCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public IActorRef ForceReloadOn { get; set; }
    }
}
