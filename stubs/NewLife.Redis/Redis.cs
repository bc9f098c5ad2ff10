// Stand-in for NewLife.Caching.Redis (package NewLife.Redis, not served by NuGet): only the members
// the storage engine's Redis envelope cache calls, handed on to StackExchange.Redis.
using System.Text.Json;
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class Redis : IDisposable
    {
        private readonly Lazy<ConnectionMultiplexer> _connection;
        private readonly int _db;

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

        private IDatabase Database => _connection.Value.GetDatabase(_db);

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
            if (_connection.IsValueCreated)
                _connection.Value.Dispose();
        }
    }
}
