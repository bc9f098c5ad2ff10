/*
 * Quartz entry point that deserializes a job's stored task info and passes it, with IDs from the
 * job data maps, to TaskExecutionService.
 */
namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    using Grapecity.Enterprise.Server.Scheduler.Schedule;
    using Newtonsoft.Json;
    using Quartz;
    using System;
    using System.Threading.Tasks;

    public class JobImpl : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            string jobId = context.MergedJobDataMap["taskId"] as string;
            // Reads only the job detail's own map, so trigger data cannot replace the task info.
            var task = JsonConvert.DeserializeObject<ScheduledTaskInfoDTO>((context.JobDetail.JobDataMap["taskInfo"] as string)).ValidInstance();

            // A null result stops the run with an exception before anything executes.
            if (task == null)
            {
                throw new InvalidOperationException("Failed to execute scheduled task: task in persistence appear to be invalid!");
            }

            string scheduledId = context.MergedJobDataMap["jobId"] as string;
            await TaskExecutionService.ExecuteTask(jobId, task, scheduledId);
        }
    }
}
