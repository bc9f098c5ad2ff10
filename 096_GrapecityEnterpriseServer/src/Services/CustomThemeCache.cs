/*
 * Caches custom portal themes read from storage and keeps the choices of the portal Theme setting
 * in step with them. The backing store is chosen once in the constructor: a hash under one Redis
 * key when multiple servers are enabled, otherwise a case-insensitive in-memory dictionary. Every
 * private store helper branches on that same flag. Reads fill the store from storage the first
 * time they find it empty, and Clear empties it and rebuilds the settings list so the next read
 * reloads current themes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NewLife.Caching;

namespace Grapecity.Enterprise.Server.Services {
    internal class CustomThemeCache : ICustomThemeCache {
        private ConcurrentDictionary<string, CustomThemeDTO> _customCache;
        private Redis _redis;

        private const string StoreKey = "Server:CustomTheme:Store";

        private readonly IStorageSessionFactory _storageSessionFactory;
        private readonly PluginRepository _pluginRepository;
        private readonly ILogger<CustomThemeCache> _logger;
        private readonly bool _multipleServers;

        public CustomThemeCache(IStorageSessionFactory storageSessionFactory,
            PluginRepository pluginRepository,
            ILogger<CustomThemeCache> logger,
            IConfiguration configuration) {
            // Any value that does not parse as true, including a missing key, selects the
            // in-memory store, so _redis is set only in multi-server mode and _customCache only
            // otherwise.
            _multipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var enableMultipleServers) && enableMultipleServers;
            if (_multipleServers) {
                var redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                // A missing Redis config fails construction in multi-server mode instead of
                // falling back to memory.
                if (string.IsNullOrEmpty(redisConfigString)) {
                    throw new Exception("Invalid redis config string configuration.");
                }
                _redis = new FullRedis {Expire = 600};
                _redis.Init(redisConfigString);
            }
            else {
                _customCache = new ConcurrentDictionary<string, CustomThemeDTO>(StringComparer.OrdinalIgnoreCase);
            }
            _storageSessionFactory = storageSessionFactory;
            _pluginRepository = pluginRepository;
            _logger = logger;
        }

        public void Clear() {
            ClearStore();
            //重新初始化设置项的主题
            InitSettingsGroup();
        }

        /// <summary>
        /// Loads every Theme under the local admin user and adds each as a DTO keyed by its
        /// DisplayName, so TryGetValue matches display names. The query runs as the foreach
        /// enumerates it, inside the open session; on the in-memory store a repeated display name
        /// keeps the first entry because TryAdd does not overwrite.
        /// </summary>
        private void Fill() {
            using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin)) {
                var results = session.Query<Theme>().Select(p => new CustomThemeDTO {
                    Name = p.Value.Name,
                    DisplayName = p.Value.DisplayName,
                    PluginVersion = p.Value.PluginVersion,
                    ThemeVariables = p.Value.GetVariables(),
                    Modified = p.Modified
                });

                foreach (var result in results) {
                    AddStore(result.DisplayName, result);
                }

            }
        }

        public bool IsEmpty => IsStoreEmpty();

        public IEnumerable<CustomThemeDTO> GetAll() {
            FillCacheIfEmpty();
            return GetStoreValues();
        }

        public bool TryGetValue(string name, out CustomThemeDTO result) {
            FillCacheIfEmpty();
            return TryGetStoreValue(name, out result);
        }

        /// <summary>
        /// Double-checked fill: the outer check keeps the usual path free of the lock, and the
        /// inner check stops a thread that waited from loading again after another thread filled
        /// the store; the lock only covers this process.
        /// </summary>
        private void FillCacheIfEmpty() {
            if (IsStoreEmpty()) {
                lock (this) {
                    if (IsStoreEmpty()) {
                        Fill();
                    }
                }
            }
        }

        /// <summary>
        /// Built-in choices are kept, earlier 'custom:' choices are dropped, and each stored theme
        /// is added, newest created first, as DisplayName mapped to 'custom:' plus DisplayName. If
        /// a display name repeats or equals a kept key, Dictionary.Add throws, the error is logged
        /// and AvailableValues stays as it was, since it is only assigned after the loop.
        /// </summary>
        public void InitSettingsGroup() {
            var themeProperty = GetThemePropertyDescriptor();
            if (themeProperty == null) {
                return;
            }
            try {
                //获取服务器内置的主题
                var availableValues = themeProperty.AvailableValues
                    .Where(p => !p.Value.StartsWith("custom:"))
                    .ToDictionary(p => p.Key, p => p.Value);

                using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin)) {
                    //从数据库中获取自定义的所有主题
                    var themes = session.Query<Theme>().OrderByDescending(p => p.Created);
                    foreach (var t in themes) {
                        availableValues.Add(t.Value.DisplayName, $"custom:{t.Value.DisplayName}");
                    }
                }
                themeProperty.AvailableValues = availableValues;
            }
            catch (Exception e) {
                _logger.LogError(e, "init settings group error");
            }
        }

        /// <summary>
        /// Walks the portal module, its settings group keyed 'portal', then the property labelled
        /// 'Theme'; a miss at any step yields null and InitSettingsGroup does nothing.
        /// </summary>
        private PropertyDescriptor GetThemePropertyDescriptor() {
            var portalModule = _pluginRepository.Modules.FirstOrDefault(p => p.Key == "portal");
            if (portalModule == null) {
                return null;
            }
            var themeGroup = portalModule.Settings.FirstOrDefault(s => s.Key == "portal");
            if (themeGroup == null) {
                return null;
            }
            return themeGroup.Properties.FirstOrDefault(p => p.Label == "Theme");
        }

        private void ClearStore() {
            if (_multipleServers) {
                _redis.Remove(StoreKey);
            }
            else {
                _customCache.Clear();
            }
        }

        private void AddStore(string key, CustomThemeDTO value) {
            if (_multipleServers) {
                _redis.GetDictionary<CustomThemeDTO>(StoreKey).Add(key, value);
            }
            else {
                _customCache.TryAdd(key, value);
            }
        }

        private bool IsStoreEmpty() {
            if (_multipleServers) {
                return _redis.ContainsKey(StoreKey) == false;
            }

            return _customCache.IsEmpty;
        }

        private IEnumerable<CustomThemeDTO> GetStoreValues() {
            if (_multipleServers) {
                var hash = _redis.GetDictionary<CustomThemeDTO>(StoreKey) as RedisHash<string, CustomThemeDTO>;
                return hash.Values;
            }

            return _customCache.Values;
        }

        private bool TryGetStoreValue(string key, out CustomThemeDTO value) {
            if (_multipleServers) {
                return _redis.GetDictionary<CustomThemeDTO>(StoreKey).TryGetValue(key, out value);
            }

            return _customCache.TryGetValue(key, out value);
        }
    }
}
