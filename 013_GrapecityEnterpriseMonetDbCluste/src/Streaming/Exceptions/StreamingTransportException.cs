using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Exceptions
{
    /// <summary>
    /// means a transport missing exception
    /// </summary>
    internal class StreamingTransportException : Exception
    {
        /// <summary>
        /// Used when the read side fails but no exception describes the failure.
        /// </summary>
        public StreamingTransportException() : base("Transport interrupted due to unknown error")
        {
        }
    }
}
