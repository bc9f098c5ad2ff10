using Grapecity.Enterprise.Server.Scheduler.Schedule;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// A job as the Quartz scheduler holds it.
    /// </summary>
    public class QuartzTask
    {
        /// <summary>
        /// Quartz job id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Id of the stored task the job runs.
        /// </summary>
        public string TaskId { get; set; }

        public ScheduledTaskInfoDTO TaskInfo { get; set; }
    }
}
