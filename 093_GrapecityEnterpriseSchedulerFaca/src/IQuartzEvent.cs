/*
 * Events exposed through IQuartzScheduler.QuartzEvent: Execute for a job run, and
 * SynchronizeStore, whose handler asynchronously returns ExecutableTaskDTO entries.
 */
namespace Grapecity.Enterprise.Scheduler.Facade
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

    public interface IQuartzEvent
    {
        event JobExecute Execute;

        event Func<Task<List<ExecutableTaskDTO>>> SynchronizeStore;
    }
}
