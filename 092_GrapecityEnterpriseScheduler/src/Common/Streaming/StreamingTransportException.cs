/*
 * Fallback error used when a stream's IOResult fails without carrying its own exception.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    internal class StreamingTransportException: Exception
    {
        public StreamingTransportException() : base("Transport interrupted due to unknown error")
        {
        }
    }
}
