using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade;
using global::Quartz;

namespace Grapecity.Enterprise.Scheduler.Quartz
{
    /// <summary>
    /// The job behind every quartz trigger: hands the job's task id and task info to the
    /// registered execute handlers.
    /// </summary>
    internal class QuartzJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            var data = context.MergedJobDataMap;
            var taskId = data.ContainsKey(QuartzActor.QuartzActor.TaskIdKey) ? data.GetString(QuartzActor.QuartzActor.TaskIdKey) : null;
            var taskInfo = data.ContainsKey(QuartzActor.QuartzActor.TaskInfoKey) ? data.GetString(QuartzActor.QuartzActor.TaskInfoKey) : null;
            return ((IQuartzEventTrigger)QuartzEvent.Instance).OnExecute(taskId, taskInfo, context.JobDetail.Key.Name);
        }
    }

    /// <summary>
    /// Same job for <see cref="JobMeta.DisallowConcurrentExecution"/>.
    /// </summary>
    [DisallowConcurrentExecution]
    internal class NonConcurrentQuartzJob : QuartzJob
    {
    }

    /// <summary>
    /// Task type under which a proxy is rented to run a fired quartz job; every proxy accepts it.
    /// </summary>
    internal sealed class QuartzJobExecute : Facade.Models.TaskType
    {
        private QuartzJobExecute() { }

        public override string UniqueType => "quartz-job-execute";

        public static QuartzJobExecute Instance { get; } = new QuartzJobExecute();
    }
}
