using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Scheduler.Schedule;

namespace Grapecity.Enterprise.Server.Scheduler.Contracts
{
    /// <summary>
    /// A document's scheduled task as the document's "tasks" field shows it.
    /// </summary>
    public class DocumentTaskDTO
    {
        public string Id { get; set; }

        public DateTime? NextRunTime { get; set; }

        public ScheduledTaskInfoDTO TaskInfo { get; set; }

        public IEnumerable<TaskHistoryDTO> History { get; set; }
    }

    /// <summary>
    /// Result of one run of a scheduled task.
    /// </summary>
    public class TaskHistoryDTO
    {
        public DateTime ExecutionTime { get; set; }

        public bool Succeeded { get; set; }

        public bool Cancelled { get; set; }

        public string Message { get; set; }
    }
}
