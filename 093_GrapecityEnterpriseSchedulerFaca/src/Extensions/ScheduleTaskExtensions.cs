/*
 * Hands a task's ID to ContextManager.GetOrCreate, which adds it to the shared storage and returns
 * a new context over it; ContextManager.SetStorage must have run first.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using Grapecity.Enterprise.Scheduler.Facade.Context;
    using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;

    /// <summary>
    /// 任务扩展
    /// </summary>
    public static class ScheduleTaskExtensions
    {
        /// <summary>
        /// 获取任务的上下文
        /// </summary>
        /// <param name="task">任务</param>
        /// <returns>执行上下文</returns>
        public static IExecutionContext GetContext(this ScheduleTask task)
        {
            return ContextManager.GetOrCreate(task.ID);
        }
    }
}
