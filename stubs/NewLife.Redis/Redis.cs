// Stand-in for NewLife.Caching.Redis (package NewLife.Redis, not served by NuGet): only the members
// the storage engine's Redis envelope cache, the semantic model draft cache and the server's caches
// call, handed on to StackExchange.Redis. Init takes NewLife's connection string
// "server=host:port;password=...;db=n"; GetDictionary is a Redis hash whose values are JSON, GetList
// a Redis list, Pool hands out clients for SUBSCRIBE.
using System.Text.Json;
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class Redis : IDisposable
    {
        private Lazy<ConnectionMultiplexer> _connection;
        private int _db;

        public Redis()
        {
        }

        public Redis(string server, string password, int db) : this(server, null, password, db)
        {
        }

        public Redis(string server, string userName, string password, int db)
        {
            _db = db;
            _connection = new Lazy<ConnectionMultiplexer>(() =>
            {
                var options = ConfigurationOptions.Parse(server);
                if (!string.IsNullOrEmpty(userName))
                    options.User = userName;
                if (!string.IsNullOrEmpty(password))
                    options.Password = password;
                options.ConnectRetry = Math.Max(Retry, 1);
                return ConnectionMultiplexer.Connect(options);
            });
        }

        /// <summary>Largest value in bytes that is written; larger ones are refused.</summary>
        public int MaxMessageSize { get; set; } = 1024 * 1024;

        /// <summary>How many times connecting is retried.</summary>
        public int Retry { get; set; } = 3;

        /// <summary>Default expiry in seconds for Set without one; zero or less keeps keys forever.</summary>
        public int Expire { get; set; }

        internal IDatabase Database => _connection.Value.GetDatabase(_db);

        /// <summary>Clients for commands that hold a connection, such as SUBSCRIBE.</summary>
        public RedisPool Pool => new RedisPool(_connection.Value, _db);

        internal ISubscriber Subscriber => _connection.Value.GetSubscriber();

        public void Init(string config)
        {
            var settings = config.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : string.Empty, StringComparer.OrdinalIgnoreCase);
            var options = ConfigurationOptions.Parse(settings.TryGetValue("server", out var server) ? server : config);
            if (settings.TryGetValue("password", out var password) && password.Length > 0)
                options.Password = password;
            _db = settings.TryGetValue("db", out var db) && int.TryParse(db, out var n) ? n : 0;
            _connection = new Lazy<ConnectionMultiplexer>(() =>
            {
                options.ConnectRetry = Math.Max(Retry, 1);
                return ConnectionMultiplexer.Connect(options);
            });
        }

        public IDictionary<string, T> GetDictionary<T>(string key)
        {
            return new RedisHash<string, T>(Database, key);
        }

        public IList<T> GetList<T>(string key)
        {
            return new RedisList<T>(Database, key);
        }

        public bool ContainsKey(string key)
        {
            return Database.KeyExists(key);
        }

        public bool SetExpire(string key, TimeSpan expire)
        {
            return Database.KeyExpire(key, expire);
        }

        /// <summary>The value under key, or default when there is none.</summary>
        public T Get<T>(string key)
        {
            return TryGetValue<T>(key, out var value) ? value : default;
        }

        public int Remove(params string[] keys)
        {
            return (int)Database.KeyDelete(keys.Select(k => (RedisKey)k).ToArray());
        }

        public bool Set<T>(string key, T value, int expire = -1)
        {
            var text = value is string s ? s : JsonSerializer.Serialize(value);
            if (text.Length > MaxMessageSize)
                throw new InvalidOperationException($"Value of {key} exceeds MaxMessageSize {MaxMessageSize}.");
            if (expire < 0)
                expire = Expire;
            return Database.StringSet(key, text, expire > 0 ? TimeSpan.FromSeconds(expire) : null);
        }

        /// <summary>Zero or a negative expiry keeps the key forever.</summary>
        public bool Set<T>(string key, T value, TimeSpan expire)
        {
            return Set(key, value, expire > TimeSpan.Zero ? Math.Max(1, (int)expire.TotalSeconds) : 0);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            var raw = Database.StringGet(key);
            if (raw.IsNull)
            {
                value = default;
                return false;
            }
            value = typeof(T) == typeof(string) ? (T)(object)(string)raw : JsonSerializer.Deserialize<T>((string)raw);
            return true;
        }

        public void Dispose()
        {
            if (_connection != null && _connection.IsValueCreated)
                _connection.Value.Dispose();
        }
    }

    internal sealed class RedisDictionary<T> : IDictionary<string, T>
    {
        private readonly IDatabase _database;
        private readonly string _key;

        public RedisDictionary(IDatabase database, string key)
        {
            _database = database;
            _key = key;
        }

        private static T Read(RedisValue value) => JsonSerializer.Deserialize<T>((string)value);

        private static RedisValue Write(T value) => JsonSerializer.Serialize(value);

        private IEnumerable<KeyValuePair<string, T>> Entries
            => _database.HashGetAll(_key).Select(e => new KeyValuePair<string, T>(e.Name, Read(e.Value)));

        public T this[string key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException(key);
            set => _database.HashSet(_key, key, Write(value));
        }

        public ICollection<string> Keys => Entries.Select(e => e.Key).ToList();

        public ICollection<T> Values => Entries.Select(e => e.Value).ToList();

        public int Count => (int)_database.HashLength(_key);

        public bool IsReadOnly => false;

        /// <summary>Like NewLife's hash, Add is HSET: an existing field is overwritten.</summary>
        public void Add(string key, T value) => _database.HashSet(_key, key, Write(value));

        public void Add(KeyValuePair<string, T> item) => Add(item.Key, item.Value);

        public void Clear() => _database.KeyDelete(_key);

        public bool Contains(KeyValuePair<string, T> item)
            => TryGetValue(item.Key, out var value) && EqualityComparer<T>.Default.Equals(value, item.Value);

        public bool ContainsKey(string key) => _database.HashExists(_key, key);

        public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex) => Entries.ToList().CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => Entries.GetEnumerator();

        public bool Remove(string key) => _database.HashDelete(_key, key);

        public bool Remove(KeyValuePair<string, T> item) => Contains(item) && Remove(item.Key);

        public bool TryGetValue(string key, out T value)
        {
            var raw = _database.HashGet(_key, key);
            value = raw.IsNull ? default : Read(raw);
            return !raw.IsNull;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
