using System.Text.Json;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// 调度数据模型
    /// </summary>
    public class DataMonitoringRequestModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = null!;
        /// <summary>
        /// 描述
        /// </summary>
        public string? Description { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string? Status { get; set; }
        /// <summary>
        /// 最近一次调度结果作为触发规则配置依据
        /// </summary>
        public JsonDocument? LastResult { get; set; }
        /// <summary>
        /// 调度器
        /// </summary>
        public DataMonitoringScheduler? Scheduler { get; set; }
        /// <summary>
        /// 触发规则配置
        /// </summary>
        public Rule? TriggerRule { get; set; } 
        /// <summary>
        /// 通知配置
        /// </summary>
        public Notification? Notification { get; set; }
    }
}
