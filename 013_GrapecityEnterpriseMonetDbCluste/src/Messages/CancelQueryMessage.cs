namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Messages
{
    /// <summary>
    /// Asks for the query with this ID to be stopped.
    /// </summary>
    internal class CancelQueryMessage
    {
        /// <summary>
        /// queryId is alike "admin-ad23ECWF0ES2ECW3fc1"
        /// </summary>
        public string QueryId { get; set; }
    }
}
