/*
 * Exception thrown when a receive completion task is requested before any receive started.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Exceptions
{
    internal class ReceiveNotStartException : Exception
    {
        public ReceiveNotStartException()
        {
        }
    }
}
