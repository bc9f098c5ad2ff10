/*
 * A listener named "system-clean-up-resource" that removes a task's context from ContextManager
 * once the task finishes. This happens for a local completion and for a worker's cancelled,
 * succeeded or faulted outcome. In each case it first awaits the next listener in the chain, then
 * removes the context for the response's TaskID in a finally block. Because the removal is in
 * finally, it runs even when later listeners throw, and the exception still reaches the caller.
 */
#pragma warning disable OPC32

using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.SystemListener;

internal sealed partial class CleanupListener : IWorkerTaskListener, ILocalTaskListener
{
    public CleanupListener(ListenerManager listenerManager)
    {
        this._listenerManager = listenerManager;
    }
    public string Name => "system-clean-up-resource";

    async Task ILocalTaskListener.HandleComplete(IExecutionContext context, TaskResponseMessage result,
        ILocalTaskListener.Listener_HandleCompleteDelegate next)
    {
        try
        {
            // Awaiting the chain before cleanup means downstream listeners run while the task's
            // context is still registered.
            await next(context, result).ConfigureAwait(false);
        }
        finally
        {
            Cleanup(result.TaskID);
        }
    }

    async Task IWorkerTaskListener.HandleCancelled(IExecutionContext context, TaskResponseMessage result, Action<string> process,
        IWorkerTaskListener.Listener_HandleCancelledDelegate next)
    {
        try
        {
            await next(context, result, process).ConfigureAwait(false);
        }
        finally
        {
            Cleanup(result.TaskID);
        }
    }

    async Task IWorkerTaskListener.HandleSucceed(IExecutionContext context, TaskResponseMessage result, Action<string> process,
        IWorkerTaskListener.Listener_HandleSucceedDelegate next)
    {
        try
        {
            await next(context, result, process).ConfigureAwait(false);
        }
        finally
        {
            Cleanup(result.TaskID);
        }
    }

    async Task IWorkerTaskListener.HandleFaulted(IExecutionContext context, TaskResponseMessage result, Action<string> process,
        IWorkerTaskListener.Listener_HandleFaultedDelegate next)
    {
        try
        {
            await next(context, result, process).ConfigureAwait(false);
        }
        finally
        {
            Cleanup(result.TaskID);
        }
    }

    /// <summary>
    /// All four handlers share this, so every outcome removes the same context entry, keyed by
    /// TaskID.
    /// </summary>
    private void Cleanup(TaskID taskID)
    {
        ContextManager.Remove(taskID);
    }
}
