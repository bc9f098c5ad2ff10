/*
 * Stores the progress of a cache-mode data load in Redis, with one hash per session under
 * Analysis:CacheModeTaskInfo:{sessionId}. The hash holds a $$StartTime field, task fields prefixed
 * Task:property: and one JSON field per entity prefixed Entity:. Values are written and read
 * through RedisSerialize, which serializes them with Json.NET and resets the hash's expiry to one
 * minute on each successful read or write. The store creates or opens hashes;
 * RedisCacheModeTaskInfo updates entity entries with read-modify-write steps, and
 * RedisCacheModeTask works on the same hash to track the overall outcome.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NewLife.Caching;
using NewLife.Data;
using NewLife.Reflection;
using NewLife.Serialization;
using Serilog;
using Type = System.Type;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;

internal class RedisCacheModeTaskStore : ICacheModeTaskStore
{
    private readonly Redis _redis;
    private readonly ILogger _logger;

    private class FixStringRedisHash<TKey, TValue> : RedisHash<TKey, TValue>
    {
        public FixStringRedisHash(Redis redis, string key) : base(redis, key)
        {
        }

        /// <summary>
        /// String values come back as the raw stored text, so each field's JSON reaches
        /// RedisSerialize.Deserialize unchanged. Packets and byte arrays are returned as they are,
        /// and accessor types are read directly.
        /// </summary>
        protected override Object FromBytes(IPacket pk, Type type)
        {
            if (type == typeof(IPacket)) return pk;
            if (type == typeof(Byte[])) return pk.ToArray();

            if (type.As<IAccessor>()) return AccessorHelper.AccessorRead(type, pk);

            var msg = pk.ToStr();

            // 基础类型除了对象外，剩下的可以用Convert来转换
            if (type.GetTypeCode() == TypeCode.String)
                return msg;
            if (type.GetTypeCode() != TypeCode.Object)
                return msg.ChangeType(type);

            return msg.ToJsonEntity(type);
        }
    }

    public RedisCacheModeTaskStore(string connectionString, ILogger logger)
    {
        _redis = new FullRedis();
        _redis.Init(connectionString);

        _logger = logger;
    }

    private static string GenerateKey(string sessionId)
    {
        return $@"Analysis:CacheModeTaskInfo:{sessionId}";
    }

    public ICacheModeTaskInfo CreateAndStore(string sessionId)
    {
        var key = GenerateKey(sessionId);
        var cache = new FixStringRedisHash<string, string>(_redis, key);
        // The start time is stored as text; it is not an Entity: field, so GetAllEntityProcesses
        // skips it.
        cache.TryAdd("$$StartTime", DateTime.Now.ToString());
        var taskInfo = new RedisCacheModeTaskInfo(cache, _redis, key);
        return taskInfo;
    }

    public bool TryGetTaskInfo(string sessionId, out ICacheModeTaskInfo taskInfo)
    {
        taskInfo = null;
        var key = GenerateKey(sessionId);
        // Only an existing hash yields a task info; once the one-minute expiry has lapsed, the
        // session is reported as missing.
        if (_redis.ContainsKey(key))
        {
            taskInfo = new RedisCacheModeTaskInfo(new FixStringRedisHash<string, string>(_redis, key), _redis, key);
            return true;
        }
        return false;
    }

    public bool TryRemoveTaskInfo(string sessionId)
    {
        return _redis.Remove(GenerateKey(sessionId)) > 0;
    }

    private class RedisSerialize
    {
        private readonly JsonSerializer _jsonSerializer;
        private readonly IDictionary<string, string> _cache;
        private readonly Redis _redis;
        private readonly string _rootKey;

        /// <summary>
        /// The settings match those in LockStore; ignoring null and default values keeps unset
        /// members out of the stored JSON.
        /// </summary>
        public RedisSerialize(IDictionary<string, string> cache, Redis redis, string rootKey)
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                TypeNameHandling = TypeNameHandling.Auto
            };
            _jsonSerializer = JsonSerializer.Create(jsonSerializerSettings);

            _cache = cache;
            _redis = redis;
            _rootKey = rootKey;
        }

        protected void SetValue<T>(string key, T value)
        {
            // Null values are skipped, so writing null leaves any previous field value in place.
            if (value == null)
            {
                return;
            }
            // Serialization errors are logged and swallowed; the field then keeps its old value
            // and the expiry is not refreshed.
            try
            {
                using (var stringWriter = new StringWriter())
                using (var writer = new JsonTextWriter(stringWriter))
                {
                    _jsonSerializer.Serialize(writer, value);
                    writer.Flush();
                    _cache[key] = stringWriter.ToString();
                    RefreshExpire();
                }
            }
            catch (Exception e)
            {
                Log.Logger?.Warning(e, "Failed to serialize value {@value}", value);
            }
        }

        protected T GetValue<T>(string key)
        {
            // A missing field returns default without refreshing the expiry; for example,
            // IsFaulted on a task that nothing has logged reads as false.
            if (_cache.TryGetValue(key, out var value))
            {
                RefreshExpire();
                return Deserialize<T>(value);
            }

            return default;
        }

        protected T Deserialize<T>(string body)
        {
            // A stored literal null maps straight to default; malformed JSON is logged and also
            // gives default.
            if (body == "null") return default;
            try
            {
                using (var strReader = new StringReader(body))
                using (var reader = new JsonTextReader(strReader))
                    return _jsonSerializer.Deserialize<T>(reader);
            }
            catch (Exception e)
            {
                Log.Logger?.Warning(e, "Failed to deserialize value {value}", body);
                return default;
            }
        }

        protected void RefreshExpire()
        {
            // The expiry applies to the whole hash at _rootKey, so any access keeps every field of
            // the session alive for another minute.
            _redis.SetExpire(_rootKey, TimeSpan.FromMinutes(1));
        }

        protected Redis Redis => _redis;

        protected string RootKey => _rootKey;

        protected IDictionary<string, string> Cache => _cache;
    }

    private class RedisCacheModeTask : RedisSerialize, ICacheModeTask
    {
        public RedisCacheModeTask(IDictionary<string, string> cache, Redis redis, string rootKey) : base(cache, redis, rootKey)
        {
        }

        /// <summary>
        /// Each property reads the hash on every access, so values written by another instance are
        /// seen immediately.
        /// </summary>
        public bool IsFaulted => GetValue<bool>(GenerateTaskKey(nameof(IsFaulted)));

        public bool IsCompleted => GetValue<bool>(GenerateTaskKey(nameof(IsCompleted)));

        public Exception Exception => GetValue<Exception>(GenerateTaskKey(nameof(Exception)));

        /// <summary>
        /// LogFail and LogSuccess both set IsCompleted to true; IsFaulted tells the two outcomes
        /// apart.
        /// </summary>
        public void LogFail(Exception exception)
        {
            SetValue(GenerateTaskKey(nameof(IsFaulted)), true);
            SetValue(GenerateTaskKey(nameof(IsCompleted)), true);
            SetValue(GenerateTaskKey(nameof(Exception)), exception);
        }

        public void LogSuccess()
        {
            SetValue(GenerateTaskKey(nameof(IsFaulted)), false);
            SetValue(GenerateTaskKey(nameof(IsCompleted)), true);
        }

        private string GenerateTaskKey(string key)
        {
            return $"Task:property:{key}";
        }
    }

    /// <summary>
    /// Members are nullable, so unset ones are left out of the JSON and read back as null. A null
    /// EntityStatus is treated as Running by GetDataProgressRecorderProvider.Dispose.
    /// </summary>
    private class RedisEntityProcess : IEntityProcess
    {
        public string EntityId { get; set; }
        public EntityStatus? EntityStatus { get; set; }
        public Progress? Progress { get; set; }
        public Exception Exception { get; set; }
        public long? RowCount { get; set; }
    }

    private class RedisCacheModeTaskInfo : RedisSerialize, ICacheModeTaskInfo
    {
        public RedisCacheModeTaskInfo(IDictionary<string, string> cache, Redis redis, string rootKey) : base(cache, redis, rootKey)
        {
        }

        public IReadOnlyList<IEntityProcess> GetAllEntityProcesses()
        {
            // The cast requires the dictionary given to the constructor to be a RedisHash, as the
            // store's FixStringRedisHash is. GetAll fetches every field, and the Entity: prefix
            // filter skips $$StartTime and the task fields.
            var dict = ((RedisHash<string, string>)Cache).GetAll();
            var list = new List<IEntityProcess>();
            foreach (var item in dict)
            {
                if (!item.Key.StartsWith("Entity:"))
                {
                    continue;
                }
                var entityProcess = Deserialize<RedisEntityProcess>(item.Value);
                list.Add(entityProcess);
            }
            RefreshExpire();
            return list;
        }

        public ICacheModeTask GetTask()
        {
            return new RedisCacheModeTask(Cache, Redis, RootKey);
        }

        public void RecordEntity(string entityId)
        {

        }

        public void RecordEntityFail(string entityId, Exception exception)
        {
            // Each Record method reads the entity entry, changes it and writes the whole JSON
            // back. When EnsureEntityProcess returns false, the stored entry is left unchanged.
            var process = GetEntityProcess(entityId);
            if (!process.EnsureEntityProcess())
            {
                return;
            }

            process.EntityStatus = EntityStatus.Failed;
            process.Exception = exception;
            SetEntityProcess(entityId, process);
        }

        public void RecordEntityProcess(string entityId, Progress progress)
        {
            var process = GetEntityProcess(entityId);
            if (!process.EnsureEntityProcess())
            {
                return;
            }

            process.EntityStatus = EntityStatus.Running;
            // Progress never moves backwards: a report lower than the stored value keeps the
            // stored one, though the status is still set to Running.
            if (!process.Progress.HasValue || process.Progress.Value < progress)
            {
                process.Progress = progress;
            }
            SetEntityProcess(entityId, process);
        }

        public void RecordEntitySuccess(string entityId, long rowCount)
        {
            var process = GetEntityProcess(entityId);
            if (!process.EnsureEntityProcess())
            {
                return;
            }

            process.EntityStatus = EntityStatus.Successful;
            process.RowCount = rowCount;
            SetEntityProcess(entityId, process);
        }

        /// <summary>
        /// An entity with no field yet gets a new entry holding only its id, so the first record
        /// call creates it.
        /// </summary>
        private RedisEntityProcess GetEntityProcess(string entityId)
        {
            var process = GetValue<RedisEntityProcess>(GenerateEntityKey(entityId));
            if (process == null)
            {
                process = new RedisEntityProcess
                {
                    EntityId = entityId,
                };
            }

            return process;
        }

        private void SetEntityProcess(string entityId, RedisEntityProcess process)
        {
            SetValue(GenerateEntityKey(entityId), process);
        }

        private string GenerateEntityKey(string entityId)
        {
            // For example, entity id 42 gives field Entity:42 inside the session hash.
            return $"Entity:{entityId}";
        }
    }
}
