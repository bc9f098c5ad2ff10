/*
 * Schedules an action by time settings and returns a job id, which later removes, pauses or
 * resumes it.
 */
using System;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{ 
    public interface IScheduler
    {
        Task<string> ScheduleAsync(Action action, TimeSettings timeSettings);
        Task<bool> RemoveJobAsync(string jobId);
        Task PauseTask(string jobId, bool pause);
    }
}
