/*
 * An acknowledged message carrying task processor registries; it inherits NeedAckMessage's
 * generated ID and is marked IJsonSerializer.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;

namespace Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;

internal class AddTaskProcessorRegistriesMessage : NeedAckMessage, IJsonSerializer
{
    public TaskProcessorRegistry[] Registries { get; set; }
}
