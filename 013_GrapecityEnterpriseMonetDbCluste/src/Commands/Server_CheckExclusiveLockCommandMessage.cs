/*
 * Command naming a lock by Key and LockNo, with a RefreshExpireTimeIfExist flag. Its attribute
 * maps failures to Server_CheckExclusiveLockCommandResultMessage.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_CheckExclusiveLockCommandResultMessage))]
    internal class Server_CheckExclusiveLockCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }
        public string Key { get; set; }
        public string LockNo { get; set; }
        public bool RefreshExpireTimeIfExist { get; set; }
    }
}
