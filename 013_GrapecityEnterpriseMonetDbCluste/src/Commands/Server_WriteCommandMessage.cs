/*
 * Command carrying a command text with a target SchemaName and TableName, plus AddStatistics and
 * WaitingForLock flags. Failures are answered with Server_WriteCommandResultMessage, per the
 * attribute.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_WriteCommandResultMessage))]
    internal class Server_WriteCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string Command { get; set; }

        public string SchemaName { get; set; }

        public string TableName { get; set; }

        public bool AddStatistics { get; set; }

        public bool WaitingForLock { get; set; }
    }
}
