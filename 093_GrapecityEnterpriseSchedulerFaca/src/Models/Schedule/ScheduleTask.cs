/*
 * Describes a task to schedule: its payload, credentials, type and target document. Json.NET puts
 * JSON properties that match no member into AdditionalInfo. Each instance starts with its own ID
 * from TaskID.CreateNew and an empty TaskOptions, and neither can be replaced from outside.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    public class ScheduleTask : IJsonSerializer
    {
        public Dictionary<string, object> Payload { get; set; }
        public string Token { get; set; }
        public IEnumerable<Claim> Claims { get; set; }
        public TaskType Type { get; set; }
        public string Initiator { get; set; }
        public string DocumentName { get; set; }
        public string DocumentId { get; set; }
        public string DocumentType { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalInfo { get; set; }

        /// <summary>
        /// UUID 생성기를 사용하여 만든 64바이트 [GUID 형식의 문자열]().
        /// 모든 태스크가 구별될 수 있도록 보장하기 위해서는 모든 태스크는 **반드시** 새 GUID 식별자를 가져야 합니다.
        /// </summary>
        public TaskID ID { get; private set; } = TaskID.CreateNew();
        /// <summary>
        /// Never null on a new instance, and the private setter keeps callers from swapping it.
        /// </summary>
        public TaskOptions Options { get; private set; } = new TaskOptions();
    }
}
