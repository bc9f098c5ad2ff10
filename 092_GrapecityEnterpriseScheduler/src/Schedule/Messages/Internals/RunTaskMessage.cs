/*
 * Message that carries one task request to be run, marked with IJsonSerializer.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals
{
    internal class RunTaskMessage : IJsonSerializer
    {
        /// <summary>
        /// 任务请求
        /// </summary>
        public TaskRequestMessage Task { get; set; }
    }
}
