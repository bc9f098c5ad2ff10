/*
 * List row for a monitoring that repeats the stored entity's fields and adds an Id and a status
 * summary, but carries no Enabled flag.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Text.Json;

#nullable enable
namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
#pragma warning disable CS1591
    public class DataMonitoringListModel
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? DataMonitoringId { get; set; }
        public string? Description { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public string? UserId { get; set; }
        /// <summary>
        /// Like the entity's Status, this is non-nullable only once assigned.
        /// </summary>
        public string Status { get; set; } = null!;
        public JsonDocument? LastResult { get; set; }
        public DateTime? LastExecuteTime { get; set; }
        public DataMonitoringScheduler? Scheduler { get; set; }
        public Notification? Notification { get; set; }
        public Rule? TriggerRule { get; set; }
        public string? DashboardId { get; set; }
        /// <summary>
        /// Uses the base status model, whereas DataMonitoringInfoModel uses
        /// DataMonitoringStatusInfoModel.
        /// </summary>
        public DataMonitoringStatusInfoBaseModel? StatusInfo { get; set; }
    }
}
