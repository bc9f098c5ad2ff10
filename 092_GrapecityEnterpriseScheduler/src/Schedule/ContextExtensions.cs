/*
 * Finds or builds the execution context for a task ID, returning the one ContextManager already
 * has when present; otherwise the new context is chained to its parent's context, which is itself
 * found or created, or uses the shared context storage for a task with no parent.
 */
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Schedule
{
    internal static class ContextExtensions
    {
        public static IExecutionContext GetContext(this TaskID taskID)
        {
            if (!ContextManager.TryGet(taskID, out var context))
            {
                IExecutionContext parentContext = null;
                if (taskID.Parent!=null)
                {
                    parentContext = ContextManager.GetOrCreate(taskID.Parent);
                }
                if (parentContext != null)
                {
                    context = new ChildExecutionContextImpl(taskID, parentContext);
                }
                else
                {
                    context = new ExecutionContextImpl(taskID, ContextManager.ContextStorage);
                }
                ContextManager.Add(taskID);
            }
            return context;
        }
    }
}
