/*
 * Result for the lock check. IsActive is its only extra field, and it stays false in results built
 * by CreateFailResult.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_CheckExclusiveLockCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Success { get; set; }

        public bool IsActive { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }
    }
}
