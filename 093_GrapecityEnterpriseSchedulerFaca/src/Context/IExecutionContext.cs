/*
 * Per-task key-value context whose values must serialize into a form that deserializes back to the
 * same type T.
 */
using Grapecity.Enterprise.Scheduler.Facade.Serialization;

namespace Grapecity.Enterprise.Scheduler.Facade.Context
{
    public interface IExecutionContext
    {
        bool TryGetValue<T>(string key, out T value) where T : IContextItemSerializable<IContextItemDeserializable<T>, T>;

        bool TryAdd<T>(string key, T value) where T : IContextItemSerializable<IContextItemDeserializable<T>, T>;

        string TaskId { get; }
    }
}
