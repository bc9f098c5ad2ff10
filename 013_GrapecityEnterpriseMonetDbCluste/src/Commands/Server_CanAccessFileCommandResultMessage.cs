/*
 * Result for the file-access command. Besides the shared fields it carries CanRead, which is false
 * in results built by CreateFailResult.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_CanAccessFileCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool CanRead { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }
    }
}
