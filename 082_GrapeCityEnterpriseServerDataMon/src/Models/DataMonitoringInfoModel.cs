/*
 * Summary of one monitoring with audit data: creation and modification times, the IUser behind
 * each, the execution plan end date and a status object.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    public class DataMonitoringInfoModel
    {
        public string Id { get; set; } = null!;
        public string Status { get; set; } = null!;
        /// <summary>
        /// Starts as an empty list, while Id and Status start as null despite their non-nullable
        /// types.
        /// </summary>
        public List<string> Datasets { get; set; } = new List<string>();
        public string Name { get; set; }
        public string DashboardId { get; set; }
        public string Description { get; set; }
        public System.DateTime Modified { get; set; }
        public GrapeCity.Enterprise.Storage.Facade.IUser ModifiedBy { get; set; }
        public System.DateTime Created { get; set; }
        public GrapeCity.Enterprise.Storage.Facade.IUser CreatedBy { get; set; }
        public System.DateTime? ExecutionPlanEndDate { get; set; }
        public DataMonitoringStatusInfoModel StatusInfo { get; set; }
    }
}
