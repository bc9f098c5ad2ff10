/*
 * Keeps the active lock service for each model document in an in-memory expiring dictionary. When
 * multiple servers are enabled in configuration, it also mirrors each entry as JSON in Redis so
 * other servers can find it. Entries expire after two minutes unless RefreshExpire pushes the time
 * out; Redis copies live twice as long and are refreshed alongside. When a local entry expires,
 * the callback releases the database lock and retries in one minute if the release fails;
 * otherwise it drops the Redis copy and starts a cache comparison in the background. Lookups try
 * the local dictionary first and fall back to Redis.
 */
using System;
using System.IO;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NewLife.Caching;
using Serilog;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;

internal class LockStore : ILockStore
{
    /// <summary>
    /// False unless configuration enables multiple servers; while it is false, _redis and
    /// _jsonSerializer stay null and every Redis helper does nothing.
    /// </summary>
    private bool _multipleServers;
    private Redis _redis;
    private JsonSerializer _jsonSerializer;
    private readonly ExpirationDictionary<string, ILockService> _lockCache;
    private readonly IServiceProvider _serviceProvider;
    internal static readonly TimeSpan LockDefaultTimeout = TimeSpan.FromMinutes(2);
    internal static readonly TimeSpan RemoveFailedRetryTimeout = TimeSpan.FromMinutes(1);

    public LockStore(IServiceProvider serviceProvider, IConfiguration configuration)
    {
        _lockCache = new ExpirationDictionary<string, ILockService>();
        _serviceProvider = serviceProvider;
        ConfigMultipleServers(configuration);
    }

    public void AddService(string modelDocId, ILockService service)
    {
        if (string.IsNullOrEmpty(modelDocId))
        {
            throw new ArgumentNullException(nameof(modelDocId));
        }
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }
        // OnLockCacheRemove is attached to the entry, so expiry triggers the release logic.
        _lockCache.Add(modelDocId, service, OnLockCacheRemove, LockDefaultTimeout);
        SetRedisValue(modelDocId, () => service.Serialize());
    }

    public void RefreshService(string modelDocId, ILockService service)
    {
        // In single-server mode there is no shared copy to update, so the call returns before its
        // arguments are validated.
        if (!_multipleServers)
        {
            return;
        }

        if (string.IsNullOrEmpty(modelDocId))
        {
            throw new ArgumentNullException(nameof(modelDocId));
        }
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }
        SetRedisValue(modelDocId, () => service.Serialize());
    }

    public void RefreshExpire(string modelDocId)
    {
        _lockCache.ChangeExpirationPeriodFromNow(modelDocId, LockDefaultTimeout);
        RefreshRedis(modelDocId);
    }

    public bool RemoveService(string modelDocId)
    {
        var redisRemoved = RemoveRedisValue(modelDocId);
        // True when either the local dictionary or Redis held the key.
        return _lockCache.Remove(modelDocId) | redisRemoved;
    }

    public bool TryGetService(string modelDocId, out ILockService service)
    {
        if (_lockCache.TryGetValue(modelDocId, out service))
        {
            return true;
        }

        // A Redis hit returns a fresh LockService rebuilt from the stored data. It is not added to
        // the local dictionary, so no expiry callback runs for it here.
        var lockServiceSerializable = GetRedisValue(modelDocId);
        if (lockServiceSerializable != null)
        {
            RefreshRedis(modelDocId);
            service = lockServiceSerializable.Deserialize(_serviceProvider);
            return true;
        }

        return false;
    }

    private void OnLockCacheRemove(string key, ILockService lockService, ExpirationDictionaryRemovalReason reason)
    {
        var success = true;
        lockService.Logger?.LogTrace("The lock {@lockNo} applied on document {@modelDocId} (user {@userInfo} requested) was removed due to {@reason}", lockService.LockNo, lockService.ModelDocId, lockService.UserInfo, reason);
        // Only expiry releases the lock; other removal reasons go straight to clearing Redis and
        // comparing the cache.
        if (reason == ExpirationDictionaryRemovalReason.Expired)
        {
            try
            {
                // Result blocks the callback until the release finishes.
                var released = lockService.Release().Result;
                if (!released)
                {
                    success = false;
                    // A failed release re-adds the entry with the one-minute retry timeout and
                    // rewrites Redis, so the next expiry tries again while the Redis copy is kept.
                    _lockCache.Add(key, lockService, OnLockCacheRemove, RemoveFailedRetryTimeout);
                    SetRedisValue(key, () => lockService.Serialize());
                }
            }
            catch (Exception e)
            {
                success = false;
                lockService.Logger?.LogError(e, "remove callback execute failed");
            }
        }

        if (success)
        {
            RemoveRedisValue(key);
            // The comparison is not awaited; a fault is only logged through the continuation.
            lockService.CompareAndClearCache().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    lockService.Logger?.LogError(t.Exception?.GetBaseException(), "compare and clear cache failed");
                }
            });
        }
    }

    private void ConfigMultipleServers(IConfiguration configuration)
    {
        // A missing or unparsable setting counts as false. Enabling it without a Redis config
        // string throws from the constructor.
        _multipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var multipleServers) && multipleServers;
        if (_multipleServers)
        {
            var redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrEmpty(redisConfigString))
            {
                throw new Exception("Invalid redis config string configuration.");
            }
            _redis = new FullRedis();
            _redis.Init(redisConfigString);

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
        }
    }

    private void SetRedisValue(string modelDocId, Func<ILockServiceSerializable> func)
    {
        if (_multipleServers)
        {
            // Taking a factory means serialization happens only in multi-server mode. The TTL is
            // twice the lock timeout (2 minutes gives 240 seconds), so the shared copy lasts twice
            // as long as the local entry.
            _redis.Set(GenerateKey(modelDocId), Serialize(func()), (int)LockDefaultTimeout.TotalSeconds * 2);
        }
    }

    private void RefreshRedis(string modelDocId)
    {
        if (_multipleServers)
        {
            _redis.SetExpire(GenerateKey(modelDocId), LockDefaultTimeout * 2);
        }
    }

    private ILockServiceSerializable GetRedisValue(string modelDocId)
    {
        if (_multipleServers)
        {
            var value = _redis.Get<string>(GenerateKey(modelDocId));
            if (value != null)
            {
                return Deserialize<ILockServiceSerializable>(value);
            }
        }
        return null;
    }

    private bool RemoveRedisValue(string modelDocId)
    {
        if (_multipleServers)
        {
            return _redis.Remove(GenerateKey(modelDocId)) > 0;
        }
        return false;
    }

    private string Serialize(object value)
    {
        using (var stringWriter = new StringWriter())
        using (var jsonWriter = new JsonTextWriter(stringWriter))
        {
            // Passing object as the declared type under TypeNameHandling.Auto writes the concrete
            // type name into the JSON. Deserialize<ILockServiceSerializable> needs that name to
            // build an interface-typed value.
            _jsonSerializer.Serialize(jsonWriter, value, typeof(object));
            jsonWriter.Flush();
            return stringWriter.ToString();
        }
    }

    private T Deserialize<T>(string value)
    {
        try
        {
            using (var stringReader = new StringReader(value))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                return _jsonSerializer.Deserialize<T>(jsonReader);
            }
        }
        catch (Exception e)
        {
            Log.Logger?.Warning(e, "Failed to deserialize content {text} to type {type}", value, typeof(T).Name);
            // Unreadable content returns null, so GetRedisValue and TryGetService treat it as if
            // no entry existed.
            return default;
        }
    }

    private static string GenerateKey(string modelDocId)
    {
        // For example, document id doc1 gives key Analysis:CacheModeLockService:doc1.
        return $@"Analysis:CacheModeLockService:{modelDocId}";
    }
}
