/*
 * Serves one JSON snapshot that merges two task sources and two worker sources for queue
 * monitoring. Tasks from the scheduler service and from the queue monitor service are each
 * converted into the shared CommonTaskInfo shape, tagged with their origin, and concatenated.
 * Workers from the scheduler and from the worker registry are concatenated as WorkerInfo. The
 * result is written with serializer settings built inside the action, so its property naming, null
 * handling and enum format are fixed here.
 */
namespace Grapecity.Enterprise.Server.Controllers
{
    using Grapecity.Enterprise.Scheduler.Facade;
    using Grapecity.Enterprise.Scheduler.Facade.Models;
    using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
    using Grapecity.Enterprise.Server.Services;
    using Grapecity.Enterprise.Server.Services.WorkerExecution;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using TaskInfo = Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.TaskInfo;
    using TaskStatus = Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.TaskStatus;
    using WorkerInfo = Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.WorkerInfo;

    [Produces("application/json")]
    [Route("api/queuestats")]
    public class QueueMonitorController : BaseController<QueueMonitorController>
    {
        [HttpGet]
        [ProducesResponseType(typeof(Stats), (int)System.Net.HttpStatusCode.OK)]
        public async Task<IActionResult> Get(
            [FromServices] IScheduleService scheduleService,
            [FromServices] IQueueMonitorService monitor,
            [FromServices] IWorkerRegistry registry)
        {
            // Scheduler tasks come first in the merged Tasks array, and queue tasks follow them in
            // the order each source returns them.
            var allTasks = await scheduleService.QueryAllTasks(default);
            var scheduleTasks = allTasks.Select(t => CommonTaskInfo.FromSchedulerTask(t)).ToArray();
            // Each queue status passes through ToScheduleTaskStatus. A status that method does not
            // map throws, and the whole request fails rather than skipping that task.
            var lrtTasks = monitor.GetStats().Select(t => CommonTaskInfo.FromQueueTask(t)).ToArray();

            var localWorkers = await scheduleService.QueryAllWorkers(default);
            // Registry workers are reshaped into the scheduler's WorkerInfo so both lists share
            // one type. They get no ID of their own, and Specializations is copied into a new
            // array.
            var registryWorkers = registry.GetWorkers().Select(w => new WorkerInfo
            {
                ID = string.Empty,
                Url = w.Url,
                LastSeen = w.LastSeen,
                TasksInProgress = w.TasksInProgress,
                DisplayName = w.DisplayName,
                Specializations = w.Specializations.ToArray(),
            }).ToArray();

            var dto = new Stats
            {
                Workers = localWorkers.Concat(registryWorkers).ToArray(),
                Tasks = scheduleTasks.Concat(lrtTasks).ToArray(),
            };

            // Property names, dictionary keys and extension-data keys are all camel-cased, even
            // where a name is set explicitly. For example, a Description key "DocName" is written
            // as "docName". Null properties are dropped and enums are written by name. So a queue
            // task's unset WorkerID is absent from its JSON, and Status appears as "Started"
            // rather than a number.
            var option = new JsonSerializerSettings();
            var resolver = new CamelCasePropertyNamesContractResolver();
            resolver.NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = true, ProcessDictionaryKeys = true, ProcessExtensionDataNames = true };
            option.ContractResolver = resolver;
            option.NullValueHandling = NullValueHandling.Ignore;
            option.Converters = new List<JsonConverter>()
            {
                new StringEnumConverter(),
            };

            return new JsonResult(dto, option);
        }

        /// <summary>
        /// Common shape for a task from either source; Type records which factory built it.
        /// </summary>
        public class CommonTaskInfo
        {
            public TaskID TaskID { get; set; }

            public string WorkerUrl { get; set; }

            public string WorkerID { get; set; }

            public string Initiator { get; set; }

            public string DocumentName { get; set; }

            public string DocumentId { get; set; }

            public string DocumentType { get; set; }

            public DateTime StartTime { get; set; }

            public DateTime? EndTime { get; set; }

            public string Progress { get; set; }

            public string ErrorMessage { get; set; }

            public Dictionary<string, string> Description { get; set; } = new Dictionary<string, string>();

            public TaskStatus? BreakStatus { get; set; }

            public TaskStatus Status { get; set; }

            /// <summary>
            /// Both serializer attributes flatten these entries into the task's own JSON object
            /// instead of nesting them under AdditionalInfo.
            /// </summary>
            [Newtonsoft.Json.JsonExtensionData]
            [System.Text.Json.Serialization.JsonExtensionData]
            public IDictionary<string, object> AdditionalInfo { get; set; }

            public TaskType Type { get; set; }

            /// <summary>
            /// Copies a scheduler task field by field. Description is taken from the source and
            /// replaces the default empty dictionary, so it is whatever the scheduler task holds.
            /// </summary>
            public static CommonTaskInfo FromSchedulerTask(TaskInfo taskInfo) => new()
            {
                TaskID = taskInfo.TaskID,
                WorkerUrl = taskInfo.WorkerUrl,
                WorkerID = taskInfo.WorkerID,
                Initiator = taskInfo.Initiator,
                DocumentName = taskInfo.DocumentName,
                DocumentId = taskInfo.DocumentId,
                DocumentType = taskInfo.DocumentType,
                StartTime = taskInfo.StartTime,
                EndTime = taskInfo.EndTime,
                Progress = taskInfo.Progress,
                ErrorMessage = taskInfo.ErrorMessage,
                Description = taskInfo.Description,
                BreakStatus = taskInfo.BreakStatus,
                Status = taskInfo.Status,
                AdditionalInfo = taskInfo.AdditionalInfo,
                Type = TaskType.Scheduler,
            };

            /// <summary>
            /// Builds a task from a queue job. TaskID comes from a cast of JobStoreId, WorkerID is
            /// left unset, Description keeps its empty default, and the job's error data becomes
            /// the extension-data entries. BreakStatus and Status are derived from the same job
            /// status, so they are always equal for queue tasks.
            /// </summary>
            public static CommonTaskInfo FromQueueTask(Grapecity.Enterprise.Server.Services.TaskInfo taskInfo) => new()
            {
                TaskID = (TaskID)taskInfo.JobStoreId,
                WorkerUrl = taskInfo.WorkerUrl,
                Initiator = taskInfo.Initiator,
                DocumentName = taskInfo.DocumentName,
                DocumentId = taskInfo.DocumentId,
                DocumentType = taskInfo.DocumentType,
                StartTime = taskInfo.StartTime,
                EndTime = taskInfo.EndTime,
                Progress = taskInfo.Progress,
                ErrorMessage = taskInfo.Error,
                BreakStatus = ToScheduleTaskStatus(taskInfo.Status),
                Status = ToScheduleTaskStatus(taskInfo.Status),
                AdditionalInfo = taskInfo.ErrorMessageData,
                Type = TaskType.Queue,
            };

            /// <summary>
            /// Several job states collapse into one task state: Completed, Verified, Finished and
            /// Failed all become Finished. Here a failed queue job differs from a completed one
            /// through its ErrorMessage, not its Status. Any other JobStatus value throws
            /// NotSupportedException.
            /// </summary>
            public static TaskStatus ToScheduleTaskStatus(JobStatus status) => status switch
            {
                JobStatus.NotStarted => TaskStatus.NotStarted,
                JobStatus.Started => TaskStatus.Started,
                JobStatus.Failed => TaskStatus.Finished,
                JobStatus.Verifying => TaskStatus.Verifying,
                JobStatus.Cancelled => TaskStatus.Canceled,
                JobStatus.Completed or JobStatus.Verified or JobStatus.Finished => TaskStatus.Finished,
                _ => throw new NotSupportedException("TaskStatus"),
            };

            public enum TaskType
            {
                Queue,
                Scheduler,
            }
        }

        public class Stats
        {
            public WorkerInfo[] Workers { get; set; }

            public CommonTaskInfo[] Tasks { get; set; }
        }
    }
}
