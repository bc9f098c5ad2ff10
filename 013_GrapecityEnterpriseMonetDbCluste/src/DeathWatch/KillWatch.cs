/*
 * Turns Akka death watch into a Task. Watch registers a temporary MinimalActorRef under a temp
 * path of the provider, sends the target a Watch system message that names it, and completes when
 * a Terminated notification arrives. A timeout and cancellation complete the same
 * TaskCompletionSource. Its first completion unregisters the temp actor and disposes the timer and
 * registrations. Any outcome other than termination also sends Unwatch, so the target stops
 * reporting to the temp ref.
 */
using Akka.Actor;
using Akka.Actor.Internal;
using Akka.Dispatch.SysMsg;
using Akka.Event;
using Akka.Util;
using Akka.Util.Internal;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.DeathWatch;

#region watch death actor extension

internal class WatchTimeoutException : Exception
{
    public WatchTimeoutException(string message) : base(message)
    {

    }
}

internal static class DeathWatches
{
    private class WatchMessage { }

    /// <summary>
    /// Receives the target's death notification; the status swap lets only the first message decide
    /// result.
    /// </summary>
    private class DeathWatchActorRef : MinimalActorRef
    {
        private readonly TaskCompletionSource<bool> _result;
        private readonly ActorPath _path;

        private const int INITIATED = 0;
        private const int COMPLETED = 1;

        private int status = INITIATED;

        public DeathWatchActorRef(TaskCompletionSource<bool> result, Action<Task> unregister, ActorPath path)
        {
            _result = result;
            _path = path;
            _result.Task.ContinueWith(unregister);
        }

        public override IActorRefProvider Provider => throw new NotImplementedException();

        public override ActorPath Path => _path;

        protected override void TellInternal(object message, IActorRef sender)
        {

            if (Interlocked.Exchange(ref status, COMPLETED) == INITIATED)
            {
                // Terminated sets true and a null message sets false; Watch treats false as not
                // terminated and sends Unwatch.
                if (message is Terminated)
                {
                    _result.TrySetResult(true);
                }
                else if (message == null)
                {
                    _result.TrySetResult(false);
                }
                else if (message is Failure fail)
                {
                    _result.TrySetException(fail.Exception ?? new TaskCanceledException("Task cancelled by actor via Failure message."));
                }
                else
                {
                    _result.TrySetException(new ArgumentException(
                                    $"Received message of type [{message.GetType()}] - Ask expected message of type [{typeof(Terminated)}]"));
                }
            }
        }

        /// <summary>
        /// The target's death arrives as a DeathWatchNotification system message; turning it into a
        /// Terminated and Telling it sends it through TellInternal.
        /// </summary>
        public override void SendSystemMessage(ISystemMessage message)
        {
            if (message is Terminate)
            {
                Stop();
            }
            else if (message is DeathWatchNotification d)
            {
                Tell(new Terminated(d.Actor, d.ExistenceConfirmed, d.AddressTerminated), this);
            }
            else
            {
                base.SendSystemMessage(message);
            }
        }
    }

    /// <summary>
    /// Watch to an target actor
    /// </summary>
    /// <param name="self">The target actor</param>
    /// <param name="timeout">If time to wait for the target actor to terminate. 
    /// Null to wait indefinitely or <see cref="Timeout.InfiniteTimeSpan"/></param>
    /// <param name="cancellationToken">A token used to cancel the watch operation</param>
    /// <returns></returns>
    /// <exception cref="WatchTimeoutException">If target actor does not terminate within a period of time</exception>
    public static Task Watch(
        this IActorRef self,
        TimeSpan? timeout = default,
        CancellationToken cancellationToken = default
    )
    {
        // The provider is needed to allocate and register the temp path, so a target without one
        // is rejected up front.
        var provider = ResolveProvider(self);
        if (provider == null)
            throw new ArgumentException("Unable to resolve the target Provider", nameof(self));

        var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        CancellationTokenSource timeoutCancellation = null;

        timeout = timeout ?? Timeout.InfiniteTimeSpan;

        CancellationTokenRegistration? ctr1 = default;
        CancellationTokenRegistration? ctr2 = default;

        // Only a finite positive timeout arms a timer; zero or a negative value waits with no
        // limit.
        if (timeout != Timeout.InfiniteTimeSpan && timeout > TimeSpan.Zero)
        {
            timeoutCancellation = new CancellationTokenSource();
            ctr1 = timeoutCancellation.Token.Register(() =>
            {
                result.TrySetException(new WatchTimeoutException($"Timeout after {timeout} seconds"));
            });
            timeoutCancellation.CancelAfter(timeout.Value);
        }

        if (cancellationToken.CanBeCanceled)
        {
            ctr2 = cancellationToken.Register(() => result.TrySetCanceled());
        }

        // The path is registered before Watch is sent so the notification can be delivered;
        // cleanup unregisters it when result completes.
        var path = provider.TempPath();

        var deathWatchActorRef = new DeathWatchActorRef(result,
            t =>
            {
                provider.UnregisterTempActor(path);
                ctr1?.Dispose();
                ctr2?.Dispose();
                timeoutCancellation?.Dispose();
            }, path);

        provider.RegisterTempActor(deathWatchActorRef, path);

        var internalTarget = self.AsInstanceOf<IInternalActorRef>();

        // Sent to the target itself so that it adds deathWatchActorRef to its watchers; if the
        // target is already dead, Akka replies with a death notification at once.
        internalTarget.SendSystemMessage(new Watch(internalTarget, deathWatchActorRef));

        // Returns the continuation rather than result.Task, so Unwatch is sent and exceptions are
        // reshaped before callers see completion.
        return result.Task.ContinueWith(t =>
        {
            if (t.Status == TaskStatus.RanToCompletion)
            {
                if (t.Result) // actor is terminated 
                {
                    return; // do nothing, as it has already unregistered
                }

                // not terminated but unwatch for next call
                internalTarget.SendSystemMessage(new Unwatch(internalTarget, deathWatchActorRef));
            }
            else // TaskStatus.Faulted or TaskStatus.Cancelled
            {
                internalTarget.SendSystemMessage(new Unwatch(internalTarget, deathWatchActorRef));

                // Cancellation is rethrown as a TaskCanceledException that carries t.
                if (t.Status == TaskStatus.Canceled) // outer TaskCanceledException
                {
                    throw new TaskCanceledException(t);
                }
                else // outer exception
                {
                    // Rethrows the inner exception, so callers see the WatchTimeoutException
                    // directly rather than wrapped in an AggregateException.
                    ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
                }
            }
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// An ActorSelection resolves through its anchor, an internal ref through its own provider, and
    /// anything else through the current actor cell's system, which gives null outside an actor.
    /// </summary>
    internal static IActorRefProvider ResolveProvider(IActorRef self) => self switch
    {
        ActorSelection s => ResolveProvider(s.Anchor),
        IInternalActorRef r => r.Provider,
        _ => InternalCurrentActorCellKeeper.Current is null
             ? null
             : InternalCurrentActorCellKeeper.Current.SystemImpl.Provider,
    };
}

#endregion
