/*
 * Reports a task's state to callers: the worker running it, who started it, the target document,
 * start and end times (documented as UTC), progress text, error text and status. EndTime and
 * BreakStatus are nullable, so they may be absent. AdditionalInfo carries both the Json.NET and
 * the System.Text.Json extension-data attributes, so unknown JSON properties are kept with either
 * serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    /// <summary>
    /// 작업의 진행상황등 정보를 응답합니다.
    /// </summary>
    public sealed class TaskInfo
    {
        /// <summary>
        /// 작업 ID
        /// </summary>
        public TaskID TaskID { get; set; }

        /// <summary>
        /// 작업을 진행하고 있는 Worker URL
        /// </summary>
        public string WorkerUrl { get; set; }

        /// <summary>
        /// 작업을 진행하고 있는 Worker ID
        /// </summary>
        public string WorkerID { get; set; }

        /// <summary>
        /// 수행요청한 주체(아이디)
        /// </summary>
        public string Initiator { get; set; }

        /// <summary>
        /// 대상 문서의 이름
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// 대상 문서의 ID
        /// </summary>
        public string DocumentId { get; set; }

        /// <summary>
        /// 대상 문서의 타입
        /// </summary>
        public string DocumentType { get; set; }

        /// <summary>
        /// 작업이 시작된 시간을 UTC로 표기합니다.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 작업이 종료된 시간을 UTC로 표기합니다.
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 작업의 진행률에 대한 정보입니다. 작업 완성률 대신 이 값을 이용해 진행률을 표시합니다.
        /// </summary>
        public string Progress { get; set; }

        /// <summary>
        /// 작업에 오류가 발생할 경우 오류 메시지가 표기됩니다.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 일시정지한 Task의 경우, 무슨 상태에서 일시정지된건인지를 표기합니다.
        /// </summary>
        public TaskStatus? BreakStatus { get; set; }

        /// <summary>
        /// 작업의 상태를 표기하며, <code>STARTED, COMPLETE, CANCELED, ERROR, NOT FOUND</code> 값이 올 수 있습니다.
        /// NOT FOUND는 존재하지 않는 작업 ID가 들어온 경우입니다.
        /// </summary>
        public TaskStatus Status { get; set; }

        /// <summary>
        /// 확장정보입니다.
        /// </summary>
        [JsonExtensionData]
        [System.Text.Json.Serialization.JsonExtensionData]
        public IDictionary<string, object> AdditionalInfo { get; set; }

        /// <summary>
        /// Created empty and has no setter, so it is never null; callers add entries to it rather
        /// than replace it.
        /// </summary>
        public Dictionary<string, string> Description { get; } = new Dictionary<string, string>();
    }
}
