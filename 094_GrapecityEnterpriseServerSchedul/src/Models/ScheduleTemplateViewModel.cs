using Grapecity.Enterprise.Server.Scheduler.Delivery;
using Grapecity.Enterprise.Server.Scheduler.Schedule;

namespace Grapecity.Enterprise.Server.Scheduler.Models
{
    /// <summary>
    /// A schedule template: trigger and delivery settings offered to schedules of one document type.
    /// </summary>
    public class ScheduleTemplateViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DocumentType { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Roles the template is offered to; empty means everyone.
        /// </summary>
        public string[] Roles { get; set; }

        public TriggerDTO TriggerInfo { get; set; }

        public DeliveryInfo DeliveryInfo { get; set; }

        /// <summary>
        /// Set on templates loaded from the configuration.
        /// </summary>
        public bool IsSystem { get; set; }
    }

    public class DeliveryInfo
    {
        public ExportInfo ExportInfo { get; set; }

        public DeployToDTO DeployTo { get; set; }
    }

    public class ExportInfo
    {
        /// <summary>
        /// Export format (export template) id, or "allow-user-to-choose".
        /// </summary>
        public string Format { get; set; }
    }
}
