/*
 * Stores string key/value pairs scoped to one plugin, which is identified by the Key of the
 * registered module whose runtime type equals TPlugin. The constructor looks that plugin up once;
 * if none is found, the instance is marked invalid and every AddOrUpdate or TryGet throws
 * InvalidOperationException with the warning text. Each call opens its own storage session as the
 * local admin, queries PluginMeta rows by plugin key and entry key, and disposes the session when
 * done.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Implementation of per-plugin storage. The scope of the named values is plugin.
    /// </summary>
    /// <typeparam name="TPlugin"></typeparam>
    class PluginMetaService<TPlugin> : IPluginMeta<TPlugin>
    {
        private IStorageSessionFactory _storageSessionFactory;
        private PluginRepository _pluginRepository;
        ILogger<PluginMetaService<TPlugin>> _logger = null;
        private string _warningMessage;
        private string _pluginKey;
        private bool _isValid = true;

        /// <summary>
        /// Constructor for PluginMetaService. Normally called from dependency injection container.
        /// </summary>
        /// <param name="storageSessionFactory"></param>
        /// <param name="pluginRepository"></param>
        /// <param name="loggerFactory"></param>
        public PluginMetaService(IStorageSessionFactory storageSessionFactory, PluginRepository pluginRepository, ILoggerFactory loggerFactory)
        {
            _storageSessionFactory = storageSessionFactory;
            _pluginRepository = pluginRepository;
            // loggerFactory may be null; every log call below uses ?. so logging then simply does
            // nothing.
            _logger = loggerFactory?.CreateLogger<PluginMetaService<TPlugin>>();

            IServerPlugin plugin = GetPluginInstance();
            if (null == plugin)
            {
                _warningMessage = $"Could not get PluginMetaService for plugin type {typeof(TPlugin).Name}";
                _logger?.LogWarning(_warningMessage);
                _isValid = false;
            }

            // Stays null when no plugin matched; the guard in LogIfError throws before any query
            // could use it.
            _pluginKey = plugin?.Key;
            _logger?.LogDebug("PluginMetaService created for plugin {@pluginName}.", plugin?.Name);
        }


        ///<summary>
        /// Adds or updates a key/value pair in the plugin storage
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string AddOrUpdate(string key, string value)
        {
            LogIfError();
            // Both key and value must be non-empty, so AddOrUpdate("k", "") throws.
            CheckString(key);
            CheckString(value);

            int failureCount=0;
            while (failureCount++<5)
            {
                using (IStorageSession session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Looks for an existing row for this plugin and key; if several match, only
                    // the first is considered.
                    var entry = session.Query<PluginMeta>().Where(p => p.Value.Plugin == _pluginKey && p.Value.Key == key).FirstOrDefault();
                    if (entry is null)
                    {
                        // No row yet: insert a new PluginMeta and commit it in the same session.
                        session.Add(new PluginMeta() { Plugin = _pluginKey, Key = key, Value = value }, null, null);
                        session.ApplyChanges();
                        return value;
                    }
                    else
                    {
                        // Row exists: overwrite its value, mark it updated and commit, so a key
                        // holds a single value per plugin.
                        entry.Value.Value = value;
                        session.Update(entry, null, null, true);
                        session.ApplyChanges();
                        return value;
                    }
                }
            }
            string errorMessage = $"Can not add or update PluginMeta entry.";
            _logger?.LogError(errorMessage);
            throw new StorageInternalException(errorMessage);
        }

        /// <summary>
        /// Tries to extract the value for the key, returns true if successful.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGet(string key, out string value)
        {
            LogIfError();
            CheckString(key);

            // Run
            using (IStorageSession session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
            {
                // Same lookup as AddOrUpdate; a missing row yields false with value set to null.
                var entry = session.Query<PluginMeta>().Where(p => p.Value.Plugin == _pluginKey && p.Value.Key == key).FirstOrDefault();
                if (entry is null)
                {
                    value = null;
                    return false;
                }
                value = entry.Value.Value;
                return true;
            }
        }

        /// <summary>
        /// Returns a plugin instance for the current TPlugin
        /// </summary>
        /// <returns></returns>
        private IServerPlugin GetPluginInstance()
        {
            // Matches the exact runtime type, so a module that only derives from TPlugin is not
            // found; the first exact match wins.
            return _pluginRepository.Modules.Where(m => m.GetType() == typeof(TPlugin)).FirstOrDefault();
        }

        /// <summary>
        /// Throws an exception if the current service is not valid.
        /// </summary>
        private void LogIfError()
        {
            // Throws rather than logs, using the message stored by the constructor when the plugin
            // lookup failed.
            if (!_isValid)
            {
                throw new InvalidOperationException(_warningMessage);
            }
        }

        private void CheckString(string str)
        {
            // Rejects empty strings as well as null.
            if (string.IsNullOrEmpty(str))
            {
                var errorMessage = "Invalid key or value for PluginMetaService.";
                _logger?.LogError(errorMessage);
                throw new InvalidOperationException(errorMessage);
            }
        }

    }
}
