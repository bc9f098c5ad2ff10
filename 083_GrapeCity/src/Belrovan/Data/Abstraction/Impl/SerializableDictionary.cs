using System.Collections.Generic;

namespace Belrovan.Data.Abstraction.Impl
{
    /// <summary>
    /// The dictionary behind a column's value mapping; keys are compared with the comparer the
    /// column picks for its value type.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }
    }
}
