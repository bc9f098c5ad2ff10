/*
 * Result for the write command, holding only the shared query ID, success flag, error code and
 * cause.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_WriteCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }
    }
}
