namespace Grapecity.Enterprise.Scheduler.Facade
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

    /// <summary>
    /// quartz调度器
    /// </summary>
    public interface IQuartzScheduler
    {
        /// <summary>
        /// 事件存储器
        /// </summary>
        IQuartzEvent QuartzEvent { get; }

        /// <summary>
        /// 调度一次执行任务
        /// </summary>
        /// <param name="quartzJobId">quartzJobId</param>
        /// <param name="contextMap">上下文map</param>
        /// <param name="meta">元数据</param>
        /// <param name="date">执行时间</param>
        /// <returns>任务</returns>
        Task ScheduleOnceAsync(string quartzJobId, IDictionary<string, string> contextMap, JobMeta meta, DateTime date);

        /// <summary>
        /// 调度循环多次任务
        /// </summary>
        /// <param name="quartzJobId">quartzJobId</param>
        /// <param name="contextMap">上下文map</param>
        /// <param name="meta">元数据</param>
        /// <param name="patterns">crontab</param>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="timeZoneId">时区id</param>
        /// <returns>任务</returns>
        Task ScheduleRecurringAsync(string quartzJobId, IDictionary<string, string> contextMap, JobMeta meta, IEnumerable<string> patterns, DateTime? startDate, DateTime? endDate, string? timeZoneId);

        /// <summary>
        /// 调度一次性任务
        /// </summary>
        /// <param name="contextMap">上下文map</param>
        /// <param name="meta">元数据</param>
        /// <returns>任务</returns>
        Task ImmediateRunAsync(IDictionary<string, string> contextMap, JobMeta meta);

        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="quartzJobId">quartzjobId</param>
        /// <returns>任务</returns>
        Task<bool> RemoveJobAsync(string quartzJobId);

        /// <summary>
        /// 判断任务是否存在任务
        /// </summary>
        /// <param name="quartzJobId">quartzjobId</param>
        /// <returns>任务</returns>
        Task<bool> CheckExistsAsync(string quartzJobId);

        /// <summary>
        /// 获取文档任务列表
        /// </summary>
        /// <param name="documentId">文档Id</param>
        /// <returns>文档任务</returns>
        Task<IEnumerable<QuartzTaskDTO>> GetQuartzTaskListAsync(string? documentId = null);

        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="jobId">jobId</param>
        /// <returns>任务</returns>
        Task PauseTaskAsync(string jobId, bool pause);

        /// <summary>
        /// 获取下次运行时间
        /// </summary>
        Task<DateTime?> GetNextRunDateAsync(string quartzTaskId, string patternString, DateTime? startDate, string timeZoneId);
    }
}
