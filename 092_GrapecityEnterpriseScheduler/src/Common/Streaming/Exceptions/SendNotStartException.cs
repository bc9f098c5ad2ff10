/*
 * Exception thrown when a send completion task is requested before any send started.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Exceptions
{
    internal class SendNotStartException : Exception
    {
        public SendNotStartException()
        {
        }
    }
}
