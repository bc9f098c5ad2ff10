/*
 * Parameterless exception type that carries no message of its own.
 */
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Exceptions
{
    internal class ReceiveNotStartException : Exception
    {
        public ReceiveNotStartException() { }
    }
}
