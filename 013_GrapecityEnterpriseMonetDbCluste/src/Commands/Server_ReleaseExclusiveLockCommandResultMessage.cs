/*
 * Result for the release command. Released is its only extra field, and it is false in results
 * built by CreateFailResult.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_ReleaseExclusiveLockCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }

        public bool Released { get; set; }
    }
}
