// Stand-in for NewLife.Caching.RedisHash<TKey, TValue> (package NewLife.Redis, not served by NuGet):
// the type Redis.GetDictionary hands out, with HMGet; keys are written as text, values as JSON.
using System.Collections;
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class RedisHash<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly IDatabase _database;
        private readonly string _key;
        private readonly RedisDictionary<TValue> _hash;

        public RedisHash(IDatabase database, string key)
        {
            _database = database;
            _key = key;
            _hash = new RedisDictionary<TValue>(database, key);
        }

        private static string Field(TKey key) => Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);

        private static TKey Key(string field) => (TKey)Convert.ChangeType(field, typeof(TKey), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Values of the given fields in their order; a missing field gives default.</summary>
        public TValue[] HMGet(params TKey[] keys)
        {
            var values = _database.HashGet(_key, keys.Select(k => (RedisValue)Field(k)).ToArray());
            return values.Select(v => v.IsNull ? default : System.Text.Json.JsonSerializer.Deserialize<TValue>((string)v)).ToArray();
        }

        public TValue this[TKey key] { get => _hash[Field(key)]; set => _hash[Field(key)] = value; }

        public ICollection<TKey> Keys => _hash.Keys.Select(Key).ToList();

        public ICollection<TValue> Values => _hash.Values;

        public int Count => _hash.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value) => _hash.Add(Field(key), value);

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public void Clear() => _hash.Clear();

        public bool Contains(KeyValuePair<TKey, TValue> item) => _hash.Contains(new KeyValuePair<string, TValue>(Field(item.Key), item.Value));

        public bool ContainsKey(TKey key) => _hash.ContainsKey(Field(key));

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => this.ToList().CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _hash.Select(e => new KeyValuePair<TKey, TValue>(Key(e.Key), e.Value)).GetEnumerator();

        public bool Remove(TKey key) => _hash.Remove(Field(key));

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public bool TryGetValue(TKey key, out TValue value) => _hash.TryGetValue(Field(key), out value);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
