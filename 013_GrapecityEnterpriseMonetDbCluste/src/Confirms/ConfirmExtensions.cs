/*
 * Runs a confirmation handshake between a local actor and the node that hosts recipient.
 * CreateConfirmPattern starts an InternalConfirmActor, which deploys an InternalConfirmClientActor
 * at the recipient's address and hands back a client/server object pair: the client side calls
 * Confirm and the server side awaits WaitingForConfirm. A single TaskCompletionSource<bool>
 * carries the outcome. The sequence-number exchange sets it to true, while a timeout, the caller's
 * token, a client cancel, failure or termination of the child, or the server actor stopping end it
 * another way. Its first completion runs cleanup, which disposes the registrations and stops the
 * server actor.
 */
using Akka;
using Akka.Actor;
using System.Threading;
using System.Threading.Tasks;
using System;
using Grapecity.Enterprise.MonetDb.Cluster.Common.DeathWatch;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using Akka.Event;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Confirms;

internal class ConfirmTimeoutException : Exception
{
    public ConfirmTimeoutException(string message) : base(message)
    {

    }
}

internal static class ConfirmExtensions
{
    /// <summary>
    /// Returns a task for the client/server pair, not for the confirmation; the pair arrives when
    /// the confirm actor's constructor runs, and the timeout and token limit the whole
    /// confirmation.
    /// </summary>
    public static Task<(IConfirmClient, IConfirmServer)> CreateConfirmPattern(
        this IActorContext context,
        IActorRef recipient,
        TimeSpan? timeout = default,
        CancellationToken cancellationToken = default)
    {
        // RunContinuationsAsynchronously keeps awaiting callers from resuming inline on the thread
        // that completes the source, such as an actor's message thread or a timer callback.
        var confirmPair = new TaskCompletionSource<(IConfirmClient, IConfirmServer)>(TaskCreationOptions.RunContinuationsAsynchronously);

        var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        CancellationTokenSource timeoutCancellation = null;

        timeout = timeout ?? Timeout.InfiniteTimeSpan;
        CancellationTokenRegistration? ctr1 = default;
        CancellationTokenRegistration? ctr2 = default;

        // Only a finite positive timeout arms a timer; null, InfiniteTimeSpan, zero or a negative
        // value all mean no limit, so TimeSpan.Zero skips this block.
        if (timeout != Timeout.InfiniteTimeSpan && timeout > TimeSpan.Zero)
        {
            timeoutCancellation = new CancellationTokenSource();

            ctr1 = timeoutCancellation.Token.Register(() =>
            {
                result.TrySetException(new ConfirmTimeoutException($"Confirm timeout after {timeout} seconds"));
            });
            timeoutCancellation.CancelAfter(timeout.Value);
        }

        if (cancellationToken.CanBeCanceled)
        {
            ctr2 = cancellationToken.Register(() => result.TrySetCanceled());
        }

        // Passes an early cancellation or failure of result on to confirmPair, so the caller is
        // not left waiting when the actor never delivers the pair; once the pair is set, later
        // outcomes reach only WaitingForConfirm.
        result.Task.ContinueWith(t =>
        {
            if (confirmPair.Task.IsCompleted)
                return;

            if (t.IsCanceled)
            {
                confirmPair.TrySetCanceled();
            }
            else if (t.IsFaulted)
            {
                confirmPair.TrySetException(t.Exception);
            }
        }, TaskContinuationOptions.ExecuteSynchronously);

        IActorRef confirm = null;
        // confirm is read when cleanup runs, so it sees the actor assigned below; stopping that
        // actor also stops its remote child.
        Action<Task> cleanup = t =>
        {
            ctr1?.Dispose();
            ctr2?.Dispose();
            timeoutCancellation?.Dispose();

            if (confirm is not null)
                confirm.GracefulStop(TimeSpan.FromSeconds(1));
        };

        // One GUID names the server actor and its remote child and is copied into both returned
        // objects.
        string confirmId = Guid.NewGuid().ToString();
        confirm = context.ActorOf(Props.Create(() => new InternalConfirmActor(result, confirmPair, cleanup, recipient, confirmId)), $"confirm-server-{confirmId}");

        return confirmPair.Task;
    }
}

internal class ConfirmServerActorRefExcetion : Exception
{
    public ConfirmServerActorRefExcetion(string message) : base(message)
    {

    }
}

internal class ConfirmClientActorRefException : Exception
{
    public ConfirmClientActorRefException(string message) : base(message)
    {

    }
}

internal class ConfirmMessage
{
    public int SeqNo { get; set; }
}

internal class ConfirmAckMessage
{
    public int SeqNo { get; set; }
}

internal class CancelConfirmMessage
{

}

/// <summary>
/// Each path that ends the confirmation first swaps status from INITIATED to COMPLETED with
/// Interlocked.Exchange, so only the first outcome, from whichever handler or hook, sets result.
/// </summary>
internal class InternalConfirmActor : ReceiveActor
{
    private readonly ILoggingAdapter _logger;

    private readonly TaskCompletionSource<bool> _result;

    private IActorRef _remoteActor;

    private const int INITIATED = 0;
    private const int COMPLETED = 1;

    private int status = INITIATED;

    private int _seqNo = 0;

    /// <summary>
    /// Static, so it counts instances across the process; it only feeds the debug logs.
    /// </summary>
    private static int activeCount;

    public InternalConfirmActor(
        TaskCompletionSource<bool> result,
        TaskCompletionSource<(IConfirmClient, IConfirmServer)> confirmPair,
        Action<Task> unregister,
        IActorRef recipient,
        string confirmId)
    {
        _logger = Context.GetLogger();
        _result = result;
        _result.Task.ContinueWith(unregister);

        Receives();
        var remoteAddress = recipient.Path.Root.Address;

        // The child belongs to this actor but is deployed at the recipient's root address, so its
        // Context.Parent is this actor and its messages cross the network.
        _remoteActor = Context.ActorOf(Props.Create(() => new InternalConfirmClientActor()).WithDeploy(Deploy.None.WithScope(new RemoteScope(remoteAddress))), name: $"confirm-client-{confirmId}");

        // Watching lets the loss of the child or its node end the wait through the Terminated
        // handler.
        Context.Watch(_remoteActor);

        var confirmClient = new InternalConfirmClient()
        {
            ClientActor = _remoteActor,
            ConfirmId = confirmId
        };

        var confirmServer = new InternalConfirmServer()
        {
            ConfirmId = confirmId,
            Result = _result,
        };

        // This completes the task returned by CreateConfirmPattern; TrySetResult does nothing if
        // the continuation has already failed or cancelled it.
        confirmPair.TrySetResult((confirmClient, confirmServer));
    }

    protected override SupervisorStrategy SupervisorStrategy()
    {
        // Any exception thrown by the remote child ends an open confirmation with that exception
        // and stops the child.
        return new OneForOneStrategy(e =>
        {
            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
            {
                _result.TrySetException(e);
            }
            return Directive.Stop;
        });
    }

    protected override void PreStart()
    {
        _logger.Debug("[ConfirmActor] confirm server actor {self} has started, the number of currently active actors is {count}", Self.Path, Interlocked.Increment(ref activeCount));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _logger.Debug("[ConfirmActor] confirm server actor {self} has stopped, the number of currently active actors is {count}", Self.Path, Interlocked.Decrement(ref activeCount));

        // Catches stops that come before any outcome; after cleanup's GracefulStop, result is
        // already complete and the Try call does nothing.
        if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
        {
            _result.TrySetException(new ConfirmServerActorRefExcetion($"actor {Self} stopped unexpectedly"));
        }
    }

    private void Receives()
    {
        // The predicate limits this to the remote child; Terminated from any other actor stays
        // unhandled.
        Receive<Terminated>(t => t.ActorRef.Equals(_remoteActor), t =>
         {
             if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
             {
                 _result.TrySetException(new ConfirmServerActorRefExcetion($"remote actor {t.ActorRef} stopped unexpectedly due to {TerminatedInterpreter.Explanation(t)}"));
             }
             Context.Unwatch(_remoteActor);
         });

        Receive<Status.Failure>(failure =>
        {
            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
            {
                _result.TrySetException(failure.Cause);
            }
        });

        // Second step: the client's start number N is stored as N+1 and sent back, so 41 becomes
        // 42.
        Receive<ConfirmMessage>(e =>
        {
            _seqNo = e.SeqNo;
            _seqNo += 1;
            Sender.Tell(new ConfirmAckMessage
            {
                SeqNo = _seqNo,
            });
        });

        // Fourth step: the client's reply must equal the stored value plus one (43 == 42 + 1), and
        // any other number is left unhandled; unwatching first keeps the child's later stop from
        // delivering Terminated.
        Receive<ConfirmAckMessage>(p => p.SeqNo == _seqNo + 1, _ =>
        {
            Context.Unwatch(_remoteActor);
            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
            {
                _result.TrySetResult(true);
            }
        });

        // Arrives when the client's token fires, sent on by the child actor.
        Receive<CancelConfirmMessage>(_ =>
        {
            Context.Unwatch(_remoteActor);
            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
            {
                _logger.Info("confirm was canceled by client {address}", Sender.Path);
                _result.TrySetCanceled();
            }
        });
    }
}

internal class RequestConfirmMessage
{
}

internal class ResponseConfirmMessage
{
}

/// <summary>
/// Remote half of the handshake: it waits for RequestConfirmMessage from Confirm, exchanges numbers
/// with its parent and then answers the requester.
/// </summary>
internal class InternalConfirmClientActor : ActorBase
{
    private readonly ILoggingAdapter _logger;

    private IActorRef _confirmRequestActor;
    private int _seqNo;

    private static int activeCount;

    protected override void PreStart()
    {
        _logger.Debug("[ConfirmActor] confirm client actor {self} has started, the number of currently active actors is {count}", Self.Path, Interlocked.Increment(ref activeCount));
        base.PreStart();
    }
    protected override void PostStop()
    {
        _logger.Debug("[ConfirmActor] confirm client actor {self} has stopped, the number of currently active actors is {count}", Self.Path, Interlocked.Decrement(ref activeCount));
    }

    public InternalConfirmClientActor()
    {
        _logger = Context.GetLogger();
    }

    protected override bool Receive(object message)
    {
        // The first behaviour handles only RequestConfirmMessage; anything else, including an
        // early CancelConfirmMessage, returns false.
        if (message is RequestConfirmMessage)
        {
            //begin confirm
            _seqNo = new Random().Next(1, 100000);
            // The start number N lies in 1..99999; Sender is the Ask's reply target, kept so the
            // final response reaches the waiting Confirm call.
            _confirmRequestActor = Sender;
            Context.Parent.Tell(new ConfirmMessage
            {
                SeqNo = _seqNo,
            });
            Become(ConfirmReceive);
            return true;
        }

        return false;
    }

    bool ConfirmReceive(object message)
    {
        // Third step: it accepts only N+1 from the server, sends N+2 back and replies to the
        // requester.
        if (message is ConfirmAckMessage e && e.SeqNo == _seqNo + 1)
        {
            Context.Parent.Tell(new ConfirmAckMessage()
            {
                SeqNo = e.SeqNo + 1
            });
            _confirmRequestActor.Tell(new ResponseConfirmMessage());

            return true;
        }
        else if (message is CancelConfirmMessage)
        {
            Context.Parent.Tell(message);
            return true;
        }

        return false;
    }
}

internal class InternalConfirmClient : IConfirmClient
{
    public string ConfirmId { get; internal set; }

    public IActorRef ClientActor { get; internal set; }

    /// <summary>
    /// Completes when the child actor reports success; throws ConfirmClientActorRefException if the
    /// child is nobody or terminates before responding.
    /// </summary>
    public async Task Confirm(CancellationToken cancellationToken)
    {
        if (ClientActor.IsNobody())
        {
            throw new ConfirmClientActorRefException($"Can't find the server to confirm <confirmId: {ConfirmId}>");
        }

        // Belongs to this call only; cancelling it in finally stops both the watch and the Ask,
        // whichever one won.
        var cancel = new CancellationTokenSource();
        CancellationTokenRegistration? registration = default;

        try
        {
            var watchTask = ClientActor.Watch(cancellationToken: cancel.Token);
            var responseTask = ClientActor.Ask<ResponseConfirmMessage>(new RequestConfirmMessage(), cancel.Token);

            if (cancellationToken.CanBeCanceled)
            {
                // The caller's token does not abort this wait directly; it sends
                // CancelConfirmMessage so the server cancels its result.
                registration = cancellationToken.UnsafeRegister(state =>
                {
                    if (state is not IActorRef client)
                        return;
                    client.Tell(new CancelConfirmMessage());
                }, ClientActor);
            }

            // If the child terminates before any response arrives, the call fails.
            if (await Task.WhenAny(watchTask, responseTask).ConfigureAwait(false) == watchTask)
            {
                throw new ConfirmClientActorRefException("The client loses connection with the server to be confirmed");
            }

            await responseTask.ConfigureAwait(false);
        }
        finally
        {
            registration?.Unregister();
            registration?.Dispose();

            cancel.Cancel();
            cancel.Dispose();
        }
    }
}

internal class InternalConfirmServer : IConfirmServer
{
    public string ConfirmId { get; internal set; }

    public TaskCompletionSource<bool> Result { private get; set; }

    /// <summary>
    /// Completes normally after the handshake, is cancelled by either token path, and fails on
    /// timeout, failure or termination of the child, or the server actor stopping.
    /// </summary>
    public Task WaitingForConfirm()
    {
        return Result.Task;
    }
}
