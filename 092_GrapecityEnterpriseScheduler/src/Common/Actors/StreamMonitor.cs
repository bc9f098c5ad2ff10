using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common.Streaming;

namespace Grapecity.Enterprise.Scheduler.Common.Actors
{
    /// <summary>
    /// Watches the event stream for errors raised by result stream transport and logs them with a
    /// running count, so broken transports are visible on the worker node.
    /// </summary>
    internal class StreamMonitor : ReceiveActor
    {
        private readonly ILoggingAdapter _logger = Context.GetLogger();
        private long _failures;

        public StreamMonitor()
        {
            Receive<Error>(e => e.Cause is StreamingTransportException || e.Cause?.GetType().Namespace?.StartsWith("Akka.Streams") == true, e =>
            {
                _failures++;
                _logger.Warning("stream transport failure #{count} in {source}: {cause}", _failures, e.LogSource, e.Cause.Message);
            });
        }

        protected override void PreStart() => Context.System.EventStream.Subscribe(Self, typeof(Error));

        protected override void PostStop() => Context.System.EventStream.Unsubscribe(Self);

        public static Props Props() => Akka.Actor.Props.Create(() => new StreamMonitor());
    }
}
