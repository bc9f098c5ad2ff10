/*
 * Logs every dead letter on the actor system's event stream at debug level, with its message,
 * sender and intended recipient. The actor subscribes itself when started and unsubscribes when
 * stopped.
 */
using Akka.Actor;
using Akka.Event;

namespace Grapecity.Enterprise.Scheduler.Common.Actors;

internal class DeadletterMonitor : ReceiveActor
{
    private readonly ILoggingAdapter _logger;

    public DeadletterMonitor()
    {
        _logger = Context.GetLogger();
        Receive<DeadLetter>(HandleDeadletter);
    }

    protected override void PreStart()
    {
        Context.System.EventStream.Subscribe(Self, typeof(DeadLetter));
        base.PreStart();
    }

    protected override void PostStop()
    {
        // Unsubscribing here means a stopped monitor no longer receives dead letters from the
        // shared event stream.
        Context.System.EventStream.Unsubscribe(Self, typeof(DeadLetter));
        base.PostStop();
    }

    private void HandleDeadletter(DeadLetter dl)
    {
        _logger.Debug("DeadLetter captured: {Message}, sender: {Sender}, recipient: {Recipient}", dl.Message, dl.Sender, dl.Recipient);
    }
}
