/*
 * Outside the assembly every property is read-only because all setters are internal; sub-task
 * results nest recursively through SubTaskResults.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    public sealed class TaskResult
    {
        public bool Cancelled { get; internal set; }
        public TaskError[] Errors { get; internal set; }
        public IDictionary<string, object> Result { get; internal set; }
        public bool Succeeded { get; internal set; }
        public TaskID TaskID { get; internal set; }
        public bool? HasSubTasks { get; internal set; }
        public TaskResult[] SubTaskResults { get; internal set; }
    }
}
