/*
 * Holds a receiver scope and a sender scope together as one settable pair for a streaming
 * exchange.
 */
using Akka.Streams.Implementation.IO;
using Akka.Streams.Util;
using Grapecity.Enterprise.Scheduler.Common.Streaming;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    internal sealed class StreamingPipeline
    {
        public IStreamingReceiverScope Reveiver { get; set; }
        public IStreamingSenderScope Sender { get; set; }
    }
}
