/*
 * Holds a TaskProcessorRegistry in a settable property on a type implementing IJsonSerializer.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors;

internal class LocalActorParameterWrapper : IJsonSerializer
{
    public TaskProcessorRegistry registry { get; set; }
}
