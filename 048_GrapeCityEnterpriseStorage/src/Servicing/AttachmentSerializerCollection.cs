using System.Collections.Concurrent;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Serializer and deserializer pairs registered per attachment object type; a later
    /// registration for the same type replaces the earlier one.
    /// </summary>
    internal class AttachmentSerializerCollection : IAttachmentSerializerCollection
    {
        private readonly ConcurrentDictionary<Type, (object Serializer, object Deserializer)> _serializers
            = new ConcurrentDictionary<Type, (object, object)>();

        public Func<TValue, Task<Stream>> GetSerializer<TValue>() where TValue : class
            => _serializers.TryGetValue(typeof(TValue), out var pair) ? (Func<TValue, Task<Stream>>)pair.Serializer : null;

        public Func<Stream, Task<TValue>> GetDeserializer<TValue>() where TValue : class
            => _serializers.TryGetValue(typeof(TValue), out var pair) ? (Func<Stream, Task<TValue>>)pair.Deserializer : null;

        public void Register<TValue>(Func<TValue, Task<Stream>> serializer, Func<Stream, Task<TValue>> deserializer) where TValue : class
        {
            _serializers[typeof(TValue)] = (serializer, deserializer);
        }

        public IReadOnlyList<Type> RegisteredTypes => _serializers.Keys.ToList();
    }
}
