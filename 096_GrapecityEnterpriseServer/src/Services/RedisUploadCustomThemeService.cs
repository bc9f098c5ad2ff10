/*
 * Keeps theme upload sessions and theme update records in Redis so they can be shared beyond one
 * process. An upload context's metadata is stored as a serializable copy in one Redis hash under a
 * fixed key, while its CSS files and snapshot are written as separate streams through the
 * distributed cache service, each with a 30-minute expiry. A per-session Redis list records the
 * stored names so ClearContents can later delete every stream of that session. TryGetContext
 * rebuilds a context from the stored metadata and reattaches the Redis handles, so the streams are
 * reached again through the session id.
 */
using System.Collections.Generic;
using System.IO;
using Grapecity.Enterprise.Server.Services.DistributedCache.Redis;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using NewLife.Caching;
using System;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services
{
    internal class RedisUploadCustomThemeService : IUploadCustomThemeService
    {
        /// <summary>
        /// Carries only the four metadata properties that go into the Redis hash; Deserialize
        /// reattaches both Redis handles so the rebuilt context can reach the session's streams.
        /// </summary>
        private class UploadThemeContextSerializable
        {
            public string SessionId { get; set; } = Guid.NewGuid().ToString();

            public string ClassName { get; set; }

            public ThemeVariables ThemeVariables { get; set; }

            public string Version { get; set; }

            public UploadThemeContext Deserialize(Redis redis, RedisDistributedCacheService redisDistributedCacheService)
            {
                return new UploadThemeContext
                {
                    ClassName = ClassName,
                    SessionId = SessionId,
                    ThemeVariables = ThemeVariables,
                    Version = Version,

                    Redis = redis,
                    RedisDistributedCacheService = redisDistributedCacheService
                };
            }
        }

        private class UploadThemeContext : IUploadThemeContext
        {
            private const string BaseContentStoreKey = "Server:CustomTheme:Store:Content";
            /// <summary>
            /// Name under which the snapshot is stored and listed; it shares the session list with
            /// CSS file names, so GetCssFileStreams skips it.
            /// </summary>
            private const string SnapshotFlag = "$$Snapshot";
            /// <summary>
            /// Absolute expiry of 30 minutes from each write, applied to every stored stream.
            /// </summary>
            private static readonly DistributedCacheEntryOptions DefaultCacheOptions =
                new DistributedCacheEntryOptions()
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(30)
                };

            public string SessionId { get; internal set; } = Guid.NewGuid().ToString();

            public string ClassName { get; internal set; }

            public ThemeVariables ThemeVariables { get; internal set; }

            public string Version { get; internal set; }

            internal Redis Redis { get; set; }

            internal RedisDistributedCacheService RedisDistributedCacheService { get; set; }

            public void AddCssFileStream(string name, MemoryStream stream)
            {
                // The name is recorded in the session list before the stream is written, so
                // ClearContents can later find and remove it.
                GetContentList().Add(name);
                RedisDistributedCacheService.SetStream(GenerateStoreKey(name), stream, DefaultCacheOptions);
            }

            public void ClearContents()
            {
                IList<string> contentList = GetContentList();

                // The per-name stream entries are deleted first and the list itself last, since
                // the list is the only record of which names exist.
                if (contentList.Count > 0)
                {
                    foreach (string name in contentList)
                    {
                        RedisDistributedCacheService.Remove(GenerateStoreKey(name));
                    }

                    ClearContentList();
                }
            }

            public IEnumerable<(string, MemoryStream)> GetCssFileStreams(Predicate<string> predicate = null)
            {
                RedisList<string> list = GetContentList() as RedisList<string>;
                // Because the method is an iterator, nothing is read from Redis until the caller
                // starts enumerating; then all names are read at once and each stream is fetched
                // as its turn comes.
                string[] nameList = list.GetAll();

                if (predicate != null)
                {
                    nameList = nameList.Where(name => predicate(name)).ToArray();
                }

                if (nameList.Length == 0)
                {
                    yield break;
                }

                foreach (string name in nameList)
                {
                    if (name == SnapshotFlag)
                    {
                        continue;
                    }

                    // Names whose stream entry has already expired are skipped rather than
                    // returned with an empty stream.
                    if (!RedisDistributedCacheService.Exist(GenerateStoreKey(name)))
                    {
                        continue;
                    }

                    Stream item = RedisDistributedCacheService.GetStream(GenerateStoreKey(name));

                    yield return (name, ConvertStream(item));
                }
            }

            public MemoryStream GetSnapshot()
            {
                Stream item = RedisDistributedCacheService.GetStream(GenerateStoreKey(SnapshotFlag));

                // A missing or expired snapshot yields null.
                if (item == null)
                {
                    return null;
                }

                return ConvertStream(item);
            }

            public UploadThemeContextSerializable Serialize()
            {
                return new UploadThemeContextSerializable
                {
                    ClassName = ClassName,
                    SessionId = SessionId,
                    ThemeVariables = ThemeVariables,
                    Version = Version
                };
            }

            public void SetSnapshot(MemoryStream stream)
            {
                GetContentList().Add(SnapshotFlag);
                RedisDistributedCacheService.SetStream(GenerateStoreKey(SnapshotFlag), stream, DefaultCacheOptions);
            }

            public bool TryGetCssFileStream(string name, out MemoryStream stream)
            {
                stream = null;
                Stream item = RedisDistributedCacheService.GetStream(GenerateStoreKey(name));

                if (item == null)
                {
                    return false;
                }

                // A stream already in memory is returned as is; any other stream is copied into a
                // new MemoryStream, rewound to the start and closed.
                if (item is MemoryStream ms)
                {
                    stream = ms;
                }
                else
                {
                    stream = new MemoryStream();
                    item.CopyTo(stream);
                    stream.Position = 0;
                    item.Close();
                }

                return true;
            }

            private void ClearContentList()
            {
                Redis.Remove("Server:CustomTheme:Store-" + SessionId);
            }

            /// <summary>
            /// Same conversion as in TryGetCssFileStream, used for enumerated files and the
            /// snapshot.
            /// </summary>
            private MemoryStream ConvertStream(Stream ss)
            {
                MemoryStream ms = ss as MemoryStream;

                if (ms != null)
                {
                    return ms;
                }

                ms = new MemoryStream();
                ss.CopyTo(ms);
                ms.Position = 0;
                ss.Close();

                return ms;
            }
            private string GenerateStoreKey(string name)
            {
                // For session abc and file theme.css this gives
                // Server:CustomTheme:Store:Content:abc:theme.css, which keeps the streams of
                // different sessions apart.
                return $"{BaseContentStoreKey}:{SessionId}:{name}";
            }

            private IList<string> GetContentList()
            {
                var list = Redis.GetList<string>("Server:CustomTheme:Store-" + SessionId);
                // The list's expiry is reset to 30 minutes on each access only while it has
                // entries, so the call that adds the first name does not set it.
                if (list.Count > 0)
                {
                    Redis.SetExpire("Server:CustomTheme:Store-" + SessionId, TimeSpan.FromMinutes(30));
                }

                return list;
            }
        }

        public RedisUploadCustomThemeService(string connectionString, IConfiguration configuration)
        {

            // Two separate clients: the FullRedis instance holds the hash and the name lists, and
            // the distributed cache service holds the stream contents.
            _redis = new FullRedis();
            _redis.Init(connectionString);

            _redisDistributedCacheService = RedisDistributedCacheService.FromConfiguration(configuration);
        }

        private const string StoreKey = "Server:CustomTheme:Store";

        private readonly Redis _redis;
        private readonly RedisDistributedCacheService _redisDistributedCacheService;

        public void Add(IUploadThemeContext context)
        {
            if (context is UploadThemeContext c)
            {
                // Only contexts created by CreateContext are stored; any other implementation is
                // ignored without error. The expiry set next covers the whole hash, so every
                // session's entry lives 30 minutes past the latest add.
                _redis.GetDictionary<UploadThemeContextSerializable>(StoreKey).Add(context.SessionId, c.Serialize());
                _redis.SetExpire(StoreKey, TimeSpan.FromMinutes(30));
            }
        }

        public void Add(UpdateThemeContext context)
        {
            // Update records go into the same hash as upload contexts, with their id as the field.
            _redis.GetDictionary<UpdateThemeContext>(StoreKey).Add(context.Id, context);
            _redis.SetExpire(StoreKey, TimeSpan.FromMinutes(30));
        }

        public IUploadThemeContext CreateContext(string className, string version, ThemeVariables themeVariables)
        {
            UploadThemeContext context = new UploadThemeContext
            {
                ClassName = className,
                Version = version,
                ThemeVariables = themeVariables,

                Redis = _redis,
                RedisDistributedCacheService = _redisDistributedCacheService
            };

            return context;
        }

        public void Remove(IUploadThemeContext context)
        {
            // Stored streams are removed only when the hash entry was present and removed by this
            // call.
            if (_redis.GetDictionary<UploadThemeContextSerializable>(StoreKey).Remove(context.SessionId))
            {
                context.ClearContents();
            }
        }

        public void Remove(UpdateThemeContext context)
        {
            _redis.GetDictionary<UpdateThemeContext>(StoreKey).Remove(context.Id);
        }

        public bool TryGetContext(string sessionId, out IUploadThemeContext context)
        {
            context = null;

            if (_redis.GetDictionary<UploadThemeContextSerializable>(StoreKey).TryGetValue(sessionId, out var item))
            {
                // Each successful lookup returns a new object built from the stored metadata, not
                // the instance that was added.
                context = item.Deserialize(_redis, _redisDistributedCacheService);
                return true;
            }

            return false;
        }

        public bool TryGetUpdateContext(string sessionId, out UpdateThemeContext context)
        {
            return _redis.GetDictionary<UpdateThemeContext>(StoreKey).TryGetValue(sessionId, out context);
        }

        public void Update(UpdateThemeContext context)
        {
            // Writes the record back only when its id is already in the hash, so updates for
            // unknown ids are dropped, and then refreshes the hash's expiry.
            if (_redis.GetDictionary<UpdateThemeContext>(StoreKey).TryGetValue(context.Id, out var _))
            {
                _redis.GetDictionary<UpdateThemeContext>(StoreKey).Add(context.Id, context);
                _redis.SetExpire(StoreKey, TimeSpan.FromMinutes(30));
            }
        }
    }
}
