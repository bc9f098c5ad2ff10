/*
 * Result for the DDL command, holding only the shared query ID, success flag, error code and
 * failure cause.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_DDLCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }
    }
}
