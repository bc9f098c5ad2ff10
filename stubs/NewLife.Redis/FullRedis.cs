// Stand-in for NewLife.Caching.FullRedis (package NewLife.Redis, not served by NuGet): the members the
// identity service's licence cache calls, handed on to StackExchange.Redis. Init takes NewLife's
// connection string "server=host:port;password=...;db=n".
using System.Text.Json;
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class FullRedis : Redis, IDisposable
    {
        private ConnectionMultiplexer _connection;
        private int _db;

        public void Init(string config)
        {
            var settings = config.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : string.Empty, StringComparer.OrdinalIgnoreCase);
            var options = ConfigurationOptions.Parse(settings.TryGetValue("server", out var server) ? server : config);
            if (settings.TryGetValue("password", out var password) && password.Length > 0)
                options.Password = password;
            _db = settings.TryGetValue("db", out var db) && int.TryParse(db, out var n) ? n : 0;
            _connection = ConnectionMultiplexer.Connect(options);
        }

        private IDatabase Database => _connection.GetDatabase(_db);

        public bool Set<T>(string key, T value, TimeSpan expire)
        {
            var text = value is string s ? s : JsonSerializer.Serialize(value);
            return Database.StringSet(key, text, expire > TimeSpan.Zero ? expire : null);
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

        public int Remove(params string[] keys)
        {
            return (int)Database.KeyDelete(keys.Select(k => (RedisKey)k).ToArray());
        }

        public void Dispose()
        {
            _connection?.Dispose();
        }
    }
}
