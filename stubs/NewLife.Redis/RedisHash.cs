// Stand-in for NewLife.Caching.RedisHash<TKey, TValue> (package NewLife.Redis, not served by NuGet):
// the type Redis.GetDictionary hands out, with HMGet; keys are written as text, values as JSON (strings
// as they are, like Redis.Set). Values are read back through FromBytes, which subclasses may override.
using System.Collections;
using NewLife.Data;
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

        public RedisHash(Redis redis, string key) : this(redis.Database, key)
        {
        }

        /// <summary>Turns the bytes Redis returned into a value of type: strings as stored, others from JSON.</summary>
        protected virtual object FromBytes(IPacket pk, Type type)
        {
            var text = pk.ToStr();
            return type == typeof(string) ? text : System.Text.Json.JsonSerializer.Deserialize(text, type);
        }

        private TValue Read(RedisValue value)
        {
            var bytes = (byte[])value;
            return (TValue)FromBytes(new ArrayPacket(bytes, 0, bytes.Length), typeof(TValue));
        }

        private static RedisValue Write(TValue value) => value is string s ? s : System.Text.Json.JsonSerializer.Serialize(value);

        private static string Field(TKey key) => Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);

        private static TKey Key(string field) => (TKey)Convert.ChangeType(field, typeof(TKey), System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Values of the given fields in their order; a missing field gives default.</summary>
        public TValue[] HMGet(params TKey[] keys)
        {
            var values = _database.HashGet(_key, keys.Select(k => (RedisValue)Field(k)).ToArray());
            return values.Select(v => v.IsNull ? default : Read(v)).ToArray();
        }

        /// <summary>Every field and value of the hash (HGETALL).</summary>
        public IDictionary<TKey, TValue> GetAll() => Entries.ToDictionary(e => e.Key, e => e.Value);

        private IEnumerable<KeyValuePair<TKey, TValue>> Entries
            => _database.HashGetAll(_key).Select(e => new KeyValuePair<TKey, TValue>(Key(e.Name), Read(e.Value)));

        public TValue this[TKey key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException(Field(key));
            set => _database.HashSet(_key, Field(key), Write(value));
        }

        public ICollection<TKey> Keys => _hash.Keys.Select(Key).ToList();

        public ICollection<TValue> Values => Entries.Select(e => e.Value).ToList();

        public int Count => _hash.Count;

        public bool IsReadOnly => false;

        /// <summary>Like NewLife's hash, Add is HSET: an existing field is overwritten.</summary>
        public void Add(TKey key, TValue value) => _database.HashSet(_key, Field(key), Write(value));

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public void Clear() => _hash.Clear();

        public bool Contains(KeyValuePair<TKey, TValue> item)
            => TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

        public bool ContainsKey(TKey key) => _hash.ContainsKey(Field(key));

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => Entries.ToList().CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Entries.GetEnumerator();

        public bool Remove(TKey key) => _hash.Remove(Field(key));

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public bool TryGetValue(TKey key, out TValue value)
        {
            var raw = _database.HashGet(_key, Field(key));
            value = raw.IsNull ? default : Read(raw);
            return !raw.IsNull;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
