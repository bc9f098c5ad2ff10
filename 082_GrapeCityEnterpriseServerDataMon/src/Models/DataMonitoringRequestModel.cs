using System.Collections.Generic;
using System.Linq;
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
        public string DashboardId { get; set; } = null!;
        public QueryInfo? Query { get; set; }
        public ConditionInfo? Condition { get; set; }
        public List<NotificationInfo>? Notifications { get; set; }
        public NotificationStrategyInfo? NotificationStrategy { get; set; }
        public RecurrenceInfo? ExecutionPlan { get; set; }

        /// <summary>
        /// A monitoring needs a name, a dashboard, a query on a document, a supported operator, a
        /// schedule pattern, a notification strategy and at least one notification to supported
        /// channels and address types.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Name)
                && !string.IsNullOrEmpty(DashboardId)
                && !string.IsNullOrEmpty(Query?.DocumentId)
                && Condition != null && Constants.SupportedOperations.Contains(Condition.Operator)
                && !string.IsNullOrEmpty(ExecutionPlan?.Pattern)
                && !string.IsNullOrEmpty(NotificationStrategy?.Type)
                && Notifications != null && Notifications.Count > 0
                && Notifications.All(n => Channel.IsSupportedChannel(n.Channel) && n.Contacts != null
                    && n.Contacts.All(c => n.Channel == Channel.Email || AddressType.IsSupportedAddressType(c.AddressType)));
        }
    }
}
