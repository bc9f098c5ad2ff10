/*
 * Holds plain data for streaming between actors: a target actor reference paired with a generic
 * payload, mode flags with an optional sender, and an exception carrying only a message.
 */
using System;
using Akka.Actor;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    internal class StreamingInfo<S>
    {
        public IActorRef Target { get; set; }

        public S Payload { get; set; }
    }

    internal class StreamingMode
    {
        public bool WaitForResponse { get; set; }

        public bool TwoWay { get; set; }
        public IActorRef Sender { get; set; }
    }

    internal class StreamingActorRefExcetion : Exception
    {
        public StreamingActorRefExcetion(string message) : base(message)
        { }
    }
}
