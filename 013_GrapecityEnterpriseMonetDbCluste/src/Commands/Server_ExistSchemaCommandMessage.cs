/*
 * Command naming a schema and a table. CreateFailResult answers it with
 * Server_ExistSchemaCommandResultMessage, as its attribute declares.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [CommandResultFrom(typeof(Server_ExistSchemaCommandResultMessage))]
    internal class Server_ExistSchemaCommandMessage : IMonetDbCommandMessage
    {
        public string QueryId { get; set; }

        public IActorRef Caller { get; set; }

        public string SchemaName { get; set; }
        public string TableName { get; set; }
    }
}
