using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Exceptions
{
    /// <summary>
    /// if no call <seealso cref="Streaming.IStreamingSender.GenerateSourceRef"/> before the, the action ban will be prevents.
    /// </summary>
    internal class SendNotStartException : Exception
    {
        /// <summary>
        /// Thrown by SendCompleted when GenerateSourceRef has not yet started a send.
        /// </summary>
        public SendNotStartException() { }
    }
}
