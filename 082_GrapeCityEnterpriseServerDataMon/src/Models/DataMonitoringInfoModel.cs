using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// Id and Status are required; Datasets starts as an empty list.
    /// </summary>
    public class DataMonitoringInfoModel
    {
        public string Id { get; set; } = null!;
        public string Status { get; set; } = null!;
        public List<string> Datasets { get; set; } = new List<string>();
    }
}
