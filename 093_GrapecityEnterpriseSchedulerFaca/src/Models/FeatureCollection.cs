using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    /// <summary>
    /// Type-keyed bag of features carried with a task.
    /// </summary>
    public interface IReadonlyFeatureCollection : IEnumerable<KeyValuePair<Type, object>>
    {
        object this[Type key] { get; }

        TFeature Get<TFeature>();
    }

    public interface IFeatureCollection : IReadonlyFeatureCollection
    {
        new object this[Type key] { get; set; }

        void Set<TFeature>(TFeature instance);
    }

    public sealed class FeatureCollection : IFeatureCollection
    {
        readonly ConcurrentDictionary<Type, object> _features = new ConcurrentDictionary<Type, object>();

        public FeatureCollection()
        {
        }

        public FeatureCollection(IEnumerable<KeyValuePair<Type, object>> features)
        {
            foreach (var pair in features)
                Set(pair.Key, pair.Value);
        }

        public object this[Type key]
        {
            get => _features.TryGetValue(key, out var value) ? value : null;
            set => Set(key, value);
        }

        public TFeature Get<TFeature>()
            => this[typeof(TFeature)] is TFeature feature ? feature : default;

        public void Set<TFeature>(TFeature instance)
            => Set(typeof(TFeature), instance);

        internal void Set(Type type, object instance)
        {
            if (instance == null)
                _features.TryRemove(type, out _);
            else
                _features[type] = instance;
        }

        public IEnumerator<KeyValuePair<Type, object>> GetEnumerator()
            => _features.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
