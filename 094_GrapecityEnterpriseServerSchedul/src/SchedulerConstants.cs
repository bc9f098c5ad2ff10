namespace Grapecity.Enterprise.Server.Scheduler
{
    public static class SchedulerConstants
    {
        /// <summary>
        /// Key of the stored task's id in a Quartz job's data.
        /// </summary>
        public const string TaskIdKey = "taskId";

        /// <summary>
        /// Key of the task data (ScheduledTaskInfoDTO JSON) in a Quartz job's data.
        /// </summary>
        public const string TaskInfoKey = "taskInfo";

        /// <summary>
        /// Configuration section holding the system schedule templates.
        /// </summary>
        public const string SystemScheduleTemplatesSection = "ScheduleTemplates";
    }
}
