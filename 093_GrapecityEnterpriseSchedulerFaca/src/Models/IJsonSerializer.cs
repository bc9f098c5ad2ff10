namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    /// <summary>
    /// Marker for messages that Akka serializes as JSON (bound to "json" in the scheduler's HOCON).
    /// </summary>
    public interface IJsonSerializer
    {
    }
}
