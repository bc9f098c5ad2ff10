using System;
using System.Linq;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Microsoft.Extensions.Logging;
using NewLife;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// The scheduler's task execution contexts (093 IContextStorage) in Redis, so that every server
    /// of a multi-server installation sees the same contexts (the in-process store is 092's
    /// MemoryContextStorage). One hash per task id ("…:schedule-context:{taskId}"), one field per
    /// key, values as JSON; a context lives at most a day. The configuration string is the
    /// Cache:DistributedMemoryCache one ("Server=host;Port=6379;UserName=..;Password=..;Db=0").
    /// Written for the build from the caller in ServiceExtensionsForScheduleContextStorage.
    /// </summary>
    internal sealed class RedisScheduleContextStorage : IContextStorage, IDisposable
    {
        private const string Prefix = "schedule-context:";
        private const string CreatedField = "__created";
        private static readonly TimeSpan Lifetime = TimeSpan.FromDays(1);

        private readonly Lazy<ConnectionMultiplexer> _connection;
        private readonly int _database;
        private readonly ILogger _logger;

        public RedisScheduleContextStorage(IServiceProvider serviceProvider, string redisConfigString, ILogger logger)
        {
            ServiceProvider = serviceProvider;
            _logger = logger;
            var dict = (redisConfigString.Contains(',') && !redisConfigString.Contains(';'))
                ? redisConfigString.SplitAsDictionary("=", ",")
                : redisConfigString.SplitAsDictionary("=", ";");
            var server = dict["Server"]?.Trim();
            var port = dict["Port"].ToInt();
            if (port > 0 && server != null && !server.Contains(":"))
            {
                server += ":" + port;
            }
            var connectionString = $"{server},user={dict["UserName"]?.Trim()},password={dict["Password"]?.Trim()}";
            _database = dict["Db"].ToInt();
            _connection = new Lazy<ConnectionMultiplexer>(() => ConnectionMultiplexer.Connect(connectionString));
        }

        public IServiceProvider ServiceProvider { get; }

        private IDatabase Db => _connection.Value.GetDatabase(_database);

        private static RedisKey Key(string taskId) => Prefix + taskId;

        public void AddContext(string taskId)
        {
            var db = Db;
            db.HashSet(Key(taskId), CreatedField, DateTime.UtcNow.Ticks, When.NotExists);
            db.KeyExpire(Key(taskId), Lifetime);
        }

        public void RemoveContext(string taskId) => Db.KeyDelete(Key(taskId));

        public bool ContainContext(string taskId) => Db.KeyExists(Key(taskId));

        public bool TryAdd<T>(string taskId, string key, T value)
        {
            var db = Db;
            if (!db.KeyExists(Key(taskId)))
            {
                return false;
            }
            return db.HashSet(Key(taskId), key, JsonConvert.SerializeObject(value), When.NotExists);
        }

        public bool TryGetValue<T>(string taskId, string key, out T value)
        {
            value = default;
            var stored = Db.HashGet(Key(taskId), key);
            if (stored.IsNullOrEmpty)
            {
                return false;
            }
            try
            {
                value = JsonConvert.DeserializeObject<T>(stored.ToString());
                return true;
            }
            catch (JsonException ex)
            {
                _logger?.LogWarning(ex, "Schedule context value {Key} of task {TaskId} is not a {Type}.", key, taskId, typeof(T).Name);
                return false;
            }
        }

        public void Clear()
        {
            foreach (var endpoint in _connection.Value.GetEndPoints())
            {
                var server = _connection.Value.GetServer(endpoint);
                if (server.IsReplica)
                {
                    continue;
                }
                var keys = server.Keys(_database, Prefix + "*").ToArray();
                if (keys.Length > 0)
                {
                    Db.KeyDelete(keys);
                }
            }
        }

        public void Dispose()
        {
            if (_connection.IsValueCreated)
            {
                _connection.Value.Dispose();
            }
        }
    }
}
