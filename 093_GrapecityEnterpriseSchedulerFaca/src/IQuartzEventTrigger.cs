namespace Grapecity.Enterprise.Scheduler.Facade
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

    /// <summary>
    /// quartz 事件触发器
    /// </summary>
    public interface IQuartzEventTrigger
    {
        /// <summary>
        /// 触发执行任务
        /// </summary>
        /// <param name="taskId">任务唯一Id</param>
        /// <param name="taskInfo">任务信息</param>
        /// <param name="jobId">quartz任务Id</param>
        /// <returns>任务</returns>
        Task OnExecute(string taskId, string taskInfo, string jobId);

        /// <summary>
        /// 触发同步任务
        /// </summary>
        /// <returns>任务</returns>
        Task<List<ExecutableTaskDTO>> OnSynchronizeStore();
    }
}
