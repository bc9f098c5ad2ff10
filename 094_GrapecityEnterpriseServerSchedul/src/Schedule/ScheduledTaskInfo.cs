using Grapecity.Enterprise.Server.Scheduler.Delivery;
using Grapecity.Enterprise.Server.Scheduler.Schedule.Recurrence;

namespace Grapecity.Enterprise.Server.Scheduler.Schedule
{
    /// <summary>
    /// A checked scheduled task (see <see cref="ScheduledTaskInfoDTO.ValidInstance"/>), its trigger in typed form.
    /// </summary>
    public class ScheduledTaskInfo
    {
        public string DocumentId { get; set; }

        public string Description { get; set; }

        public string InternalScheduleKey { get; set; }

        public string TemplateId { get; set; }

        public bool? IsActive { get; set; }

        public TaskInfoDTO Task { get; set; }

        public TaskTrigger Trigger { get; set; }

        public DeployToDTO DeployTo { get; set; }
    }
}
