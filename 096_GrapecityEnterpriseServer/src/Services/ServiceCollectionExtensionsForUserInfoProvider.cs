/*
 * Registers a singleton cache of UserInfo records kept in IMemoryCache under keys derived from the
 * user key. AddUserAndFavTag makes sure a user exists in storage and in the cache. If storage
 * already has the user, it caches the stored record. Otherwise it adds the user, creates a
 * personal Favorites tag when the user has none, saves, and caches the new record. TryGet and
 * RemoveCache only read or evict cache entries and never touch storage.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Servicing;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    static class ServiceCollectionExtensionsForUserInfoProvider
    {
        public static IServiceCollection AddUserInfoCache(this IServiceCollection services)
        {
            return services.AddSingleton<IUserInfoCache, UserInfoCache>();
        }

        private class UserInfoCache : IUserInfoCache
        {
            private readonly object _lock = new object();
            private readonly ILogger _logger;
            private readonly IStorageSessionFactory _sessionFactory;
            private readonly IMemoryCache _memoryCache;
            /// <summary>
            /// The sliding window restarts on each cache hit, so an entry stays while it is read at
            /// least once every 12 hours.
            /// </summary>
            private readonly MemoryCacheEntryOptions _entryOption = new MemoryCacheEntryOptions { SlidingExpiration = TimeSpan.FromHours(12) };

            public UserInfoCache(ILogger<UserInfoCache> logger,
                                 IStorageSessionFactory sessionFactory,
                                 IMemoryCache memoryCache)
            {
                _logger = logger;
                _sessionFactory = sessionFactory;
                _memoryCache = memoryCache;
            }

            /// <summary>
            /// Uses double-checked locking. A cache hit returns without the lock, and only misses
            /// are serialized and checked again before touching storage. This keeps two threads
            /// from adding the same user twice.
            /// </summary>
            public UserCacheOpResult AddUserAndFavTag(UserInfo newUser)
            {
                if (newUser == null)
                    throw new ArgumentException("newUser is invalid.", nameof(newUser));
                var userKey = newUser.UserKey;
                if (string.IsNullOrEmpty(userKey))
                    throw new ArgumentException("userKey is invalid.", nameof(userKey));

                var cacheKey = CreateCacheKey(userKey);

                if (_memoryCache.TryGetValue(cacheKey, out UserInfo cachedUser))
                {
                    return UserCacheOpResult.NoChange;
                }

                lock (_lock)
                {
                    if (_memoryCache.TryGetValue(cacheKey, out cachedUser))
                    {
                        return UserCacheOpResult.NoChange;
                    }

                    try
                    {
                        // The session is opened as the local admin, so the lookup and inserts do
                        // not depend on the caller's own rights.
                        using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                        {
                            var user = session
                                .Query<UserInfo>()
                                .Where(u => u.Value.UserKey == userKey)
                                .FirstOrDefault();
                            // The user is already in storage, for example after the cache entry
                            // expired. It is put back in the cache, nothing is written, and
                            // NoChange is reported.
                            if (user != null)
                            {
                                _memoryCache.Set(cacheKey, user.Value, _entryOption);
                                _logger.LogDebug("UserInfo of user {@key} restored.", user.Value.UserKey);
                                return UserCacheOpResult.NoChange;
                            }

                            var newUserEnv = session.Add(newUser);
                            // The Favorites tag is created only if this user has not already
                            // created one, so a user gets at most one from this path.
                            if (!session.Query<Tag>().Any(t => t.CreatedBy == newUser.UserKey && t.Value.IsFavorites))
                            {
                                var newTag = session.Add(new Tag() { Name = "Favorites", IconCssClass = null, Color = null, IsFavorites = true, Order = 1 });
                                (session as ILowLevelStorage).OverwriteCreated(newTag, newUser.UserKey, newTag.Created);
                                _logger.LogInformation("Personal Fav tag is created for user '{@userid}'.", newUser.UserKey);
                            }

                            // Changes are saved before the cache is filled. If saving throws, the
                            // catch below returns FailedToAdd and nothing is cached.
                            session.ApplyChanges();

                            _memoryCache.Set(cacheKey, newUserEnv.Value, _entryOption);

                            _logger.LogInformation("UserInfo of user {@key} synchronized.", newUserEnv.Value.UserKey);
                            return UserCacheOpResult.SucceessfullyAdded;
                        }
                    }
                    catch (Exception e)
                    {
                        // The doubled braces leave a literal {@userid} placeholder, which the
                        // logger fills from the user key argument.
                        _logger.LogError(e, $"Failed to synchronize UserInfo for user {{@userid}}.", newUser.UserKey);
                        return UserCacheOpResult.FailedToAdd;
                    }
                }
            }

            /// <summary>
            /// The user key "abc" gives the cache key "user.abc.ini".
            /// </summary>
            private static string CreateCacheKey(string userKey) => $"user.{userKey}.ini";

            public void RemoveCache(string userKey)
            {
                if (string.IsNullOrEmpty(userKey)) return;

                try
                {
                    _memoryCache.Remove(CreateCacheKey(userKey));
                    _logger.LogInformation("UserInfo cache {@key} removed.", userKey);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"Failed to remove cached UserInfo {userKey}.");
                }
            }

            /// <summary>
            /// Returns null on a miss and never falls back to storage. A null or empty key forms
            /// "user..ini", which simply misses.
            /// </summary>
            public UserInfo TryGet(string userKey)
            {
                var cacheKey = CreateCacheKey(userKey);
                if (_memoryCache.TryGetValue(cacheKey, out UserInfo userInfo))
                {
                    _logger.LogDebug("userInfo of user {@key} pulled from cache.", cacheKey);
                    return userInfo;
                }

                return null;
            }
        }
    }
}
