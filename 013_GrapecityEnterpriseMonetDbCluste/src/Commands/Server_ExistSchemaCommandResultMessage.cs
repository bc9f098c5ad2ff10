/*
 * Result for the schema-existence command, adding Exist and ConnectionString to the shared fields.
 * A failure result leaves them false and null.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_ExistSchemaCommandResultMessage:IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Exist { get; set; }

        public string ConnectionString { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }
    }
}
