// Stand-in for NewLife.Caching.RedisList<T> (package NewLife.Redis, not served by NuGet): the list
// Redis.GetList hands out, a Redis list handed on to StackExchange.Redis; strings are stored as they
// are, other values as JSON.
using System.Collections;
using System.Text.Json;
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class RedisList<T> : IList<T>
    {
        private readonly IDatabase _database;
        private readonly string _key;

        public RedisList(IDatabase database, string key)
        {
            _database = database;
            _key = key;
        }

        private static T Read(RedisValue value) => typeof(T) == typeof(string) ? (T)(object)(string)value : JsonSerializer.Deserialize<T>((string)value);

        private static RedisValue Write(T value) => value is string s ? s : JsonSerializer.Serialize(value);

        /// <summary>All items in list order.</summary>
        public T[] GetAll() => _database.ListRange(_key).Select(Read).ToArray();

        public T this[int index]
        {
            get
            {
                var value = _database.ListGetByIndex(_key, index);
                return value.IsNull ? throw new ArgumentOutOfRangeException(nameof(index)) : Read(value);
            }
            set => _database.ListSetByIndex(_key, index, Write(value));
        }

        public int Count => (int)_database.ListLength(_key);

        public bool IsReadOnly => false;

        public void Add(T item) => _database.ListRightPush(_key, Write(item));

        public void Clear() => _database.KeyDelete(_key);

        public bool Contains(T item) => IndexOf(item) >= 0;

        public void CopyTo(T[] array, int arrayIndex) => GetAll().CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)GetAll()).GetEnumerator();

        public int IndexOf(T item) => Array.IndexOf(GetAll(), item);

        /// <summary>Inserts before the item now at index; at Count it appends.</summary>
        public void Insert(int index, T item)
        {
            if (index == Count)
            {
                Add(item);
                return;
            }
            var pivot = _database.ListGetByIndex(_key, index);
            if (pivot.IsNull)
                throw new ArgumentOutOfRangeException(nameof(index));
            _database.ListInsertBefore(_key, pivot, Write(item));
        }

        /// <summary>Removes the first occurrence (LREM count 1).</summary>
        public bool Remove(T item) => _database.ListRemove(_key, Write(item), 1) > 0;

        public void RemoveAt(int index)
        {
            var value = _database.ListGetByIndex(_key, index);
            if (value.IsNull)
                throw new ArgumentOutOfRangeException(nameof(index));
            _database.ListRemove(_key, value, 1);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
