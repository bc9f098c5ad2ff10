/*
 * Result for the lock request, adding LockTaken, LockNo and an IConfirmClient handle to the shared
 * fields. Results built by CreateFailResult leave LockTaken false and the other two null.
 */
using Grapecity.Enterprise.MonetDb.Cluster.Common.Confirms;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal class Server_GetExclusiveLockCommandResultMessage : IMonetDbResultMessage
    {
        public string QueryId { get; set; }

        public bool Success { get; set; }

        public int ErrorCode { get; set; }

        public string FailureCause { get; set; }

        public bool LockTaken { get; set; }

        public string LockNo { get; set; }

        public IConfirmClient ConfirmClient { get; set; }
    }
}
