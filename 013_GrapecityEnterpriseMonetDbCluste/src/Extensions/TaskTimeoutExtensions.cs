/*
 * Adds WaitAsync overloads that limit how long a caller waits on a task by racing it against a
 * second TaskCompletionSource, which a one-shot timer fails with TimeoutException or the token
 * cancels. The shorter overloads only supply an infinite timeout or CancellationToken.None and
 * forward to the two full versions, for Task and for Task<TResult>, which share the same logic.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;

internal static class TaskTimeoutExtensions
{
    public static Task WaitAsync(
        this Task task,
        int millisecondsTimeout)
    {
        // -1 converts to Timeout.InfiniteTimeSpan, so the timer never fires; 500 gives a limit of
        // 500 ms.
        return WaitAsync(task, TimeSpan.FromMilliseconds(millisecondsTimeout), CancellationToken.None);
    }

    public static Task WaitAsync(this Task task, TimeSpan timeout)
    {
        return WaitAsync(task, timeout, CancellationToken.None);
    }

    public static Task WaitAsync(
        this Task task,
        CancellationToken cancellationToken)
    {
        return WaitAsync(task, Timeout.InfiniteTimeSpan, cancellationToken);
    }

    /// <summary>
    /// A timeout or cancellation ends only the wait; the wrapped task is not stopped and keeps
    /// running.
    /// </summary>
    public static async Task WaitAsync(
        this Task task,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var timeoutTask = new TaskCompletionSource<bool>();

        // A period of InfiniteTimeSpan makes the timer fire at most once. The timer and the
        // registration are both disposed when the method exits, so a late tick after the task wins
        // has no effect.
        using var timeoutToken = new Timer(static s =>
        {
            var timeoutTask = (TaskCompletionSource<bool>)s;
            timeoutTask.TrySetException(new TimeoutException());
        }, timeoutTask, timeout, Timeout.InfiniteTimeSpan);

        using var cancellationTokenRegistration = cancellationToken.Register(static s =>
        {
            var timeoutTask = (TaskCompletionSource<bool>)s;
            timeoutTask.TrySetCanceled();
        }, timeoutTask);

        // WhenAny does not throw; awaiting the winner passes on its outcome: the task's own result
        // or exception, TimeoutException, or TaskCanceledException.
        var completedTask = await Task.WhenAny(task, timeoutTask.Task).ConfigureAwait(false);
        await completedTask.ConfigureAwait(false);
    }

    public static Task<TResult> WaitAsync<TResult>(
        this Task<TResult> task,
        int millisecondsTimeout)
    {
        return WaitAsync(task, TimeSpan.FromMilliseconds(millisecondsTimeout), CancellationToken.None);
    }

    public static Task<TResult> WaitAsync<TResult>(this Task<TResult> task, TimeSpan timeout)
    {
        return WaitAsync(task, timeout, CancellationToken.None);
    }

    public static Task<TResult> WaitAsync<TResult>(
        this Task<TResult> task,
        CancellationToken cancellationToken)
    {
        return WaitAsync(task, Timeout.InfiniteTimeSpan, cancellationToken);
    }

    public static async Task<TResult> WaitAsync<TResult>(
        this Task<TResult> task,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var timeoutTask = new TaskCompletionSource<TResult>();

        using var timeoutToken = new Timer(static s =>
        {
            var timeoutTask = (TaskCompletionSource<TResult>)s;
            timeoutTask.TrySetException(new TimeoutException());
        }, timeoutTask, timeout, Timeout.InfiniteTimeSpan);

        using var cancellationTokenRegistration = cancellationToken.Register(static s =>
        {
            var timeoutTask = (TaskCompletionSource<TResult>)s;
            timeoutTask.TrySetCanceled();
        }, timeoutTask);

        var completedTask = await Task.WhenAny(task, timeoutTask.Task).ConfigureAwait(false);
        // Same race as the non-generic version, with the source typed TResult so the winner can be
        // awaited for its value.
        return await completedTask.ConfigureAwait(false);
    }
}
