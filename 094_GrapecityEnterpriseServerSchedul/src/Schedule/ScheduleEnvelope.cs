namespace Grapecity.Enterprise.Server.Scheduler.Schedule
{
    /// <summary>
    /// A stored task's id with its data.
    /// </summary>
    public class ScheduleEnvelope<T>
    {
        public ScheduleEnvelope(string id, T value)
        {
            Id = id;
            Value = value;
        }

        public string Id { get; }

        public T Value { get; }
    }
}
