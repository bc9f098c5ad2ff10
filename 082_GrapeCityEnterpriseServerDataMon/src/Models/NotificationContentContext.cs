using System;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// What one run found, for filling a notification's content (NotificationContentHelper) and
    /// for logging.
    /// </summary>
    public class NotificationContentContext
    {
        public IStorageSessionFactory SessionFactory { get; set; }

        public IConfiguration Configuration { get; set; }

        public string DashboardId { get; set; }

        public object Value { get; set; }

        public ConditionInfo Condition { get; set; }

        public DateTime ExecutionTime { get; set; }

        public string Field { get; set; }

        public string DataMonitoringId { get; set; }
    }
}
