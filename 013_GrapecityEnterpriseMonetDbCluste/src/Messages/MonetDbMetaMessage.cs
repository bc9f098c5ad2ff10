using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Messages
{
    /// <summary>
    /// a meta message sent by admin when reporting a meta to the cluster items.<br/>
    /// So we cannot ignore the feedback when sending those messages
    /// </summary>
    internal class MonetDbMetaMessage : NeedAckMessage
    {
        /// <summary>
        /// table definitions
        /// </summary>
        public MonetDbMeta MonetDbMeta { get; set; }
    }

    /// <summary>
    /// a message sent to the monetdb-entry node(s) to enter the maintenance mode.<br/>
    /// capable of receive feedback so we can't ignore the feedback when sending those messages
    /// </summary>
    internal class EnterMaintenanceMessage : NeedAckMessage
    {
    }

    /// <summary>
    /// a message sent to the monetdb-entry node(s) to exit the maintenance mode.<br/>
    /// capable of receive feedback so we can't ignore the feedback when sending those messages
    /// </summary>
    internal class ExitMaintenanceMessage : NeedAckMessage
    {
    }
}
