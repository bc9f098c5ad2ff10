/*
 * Command requesting a lock by Key and LockNo, with optional Timeout and ExpireTime that are null
 * when not given. Failure results are Server_GetExclusiveLockCommandResultMessage.
 */
using Akka.Actor;
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_GetExclusiveLockCommandResultMessage))]
    internal class Server_GetExclusiveLockCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string Key { get; set; }

        public string LockNo { get; set; }

        public TimeSpan? Timeout { get; set; }

        public TimeSpan? ExpireTime { get; set; }
    }
}
