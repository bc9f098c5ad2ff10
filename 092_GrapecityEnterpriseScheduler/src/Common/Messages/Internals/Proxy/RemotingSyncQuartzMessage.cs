/*
 * An acknowledged message carrying the list of executable task DTOs to be scheduled by Quartz.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class RemotingSyncQuartzMessage : NeedAckMessage
{
    public List<ExecutableTaskDTO> ToBeScheduled { get; set; }
}
