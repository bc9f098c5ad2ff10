namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// Slim view of one monitor; Enable is a boolean here while the stored entity keeps a Status
    /// string.
    /// </summary>
    public class DataMonitoringDetailModel
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public bool Enable { get; set; }
        public string? Description { get; set; }
    }
}
