/*
 * Detail view of one monitoring, built around query, condition, notification and execution-plan
 * info objects instead of the stored entity's rule and notification graph.
 */
namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    public class DataMonitoringDetailModel
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public bool Enable { get; set; }
        public string? Description { get; set; }
        public string? DashboardId { get; set; }
        public QueryInfo? Query { get; set; }
        public ConditionInfo? Condition { get; set; }
        /// <summary>
        /// Left null by default, unlike the lists in Notification.
        /// </summary>
        public System.Collections.Generic.List<NotificationInfo>? Notifications { get; set; }
        public NotificationStrategyInfo? NotificationStrategy { get; set; }
        public RecurrenceInfo? ExecutionPlan { get; set; }
    }
}
