/*
 * Command naming the lock to release by Key and LockNo. The attribute maps its failures to
 * Server_ReleaseExclusiveLockCommandResultMessage.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_ReleaseExclusiveLockCommandResultMessage))]
    internal class Server_ReleaseExclusiveLockCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string Key { get; set; }

        public string LockNo { get; set; }
    }
}
