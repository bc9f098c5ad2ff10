/*
 * Keeps a thread-shared map from status key to an arbitrary info object. Writers add, replace or
 * remove entries by key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public class InitializationStatusService : IInitializationStatusService
    {
        private readonly ConcurrentDictionary<string, Object> _statusDict = new ConcurrentDictionary<string, object>();

        public void AddOrUpdate(string key, object info)
        {
            // The indexer adds the key or replaces its value, so repeated updates for one key keep
            // only the latest info.
            _statusDict[key] = info;
        }

        /// <summary>
        /// Copies the entries into a new list, so callers get a snapshot that later updates don't
        /// change. Enumerating a ConcurrentDictionary does not throw when other threads write to it
        /// at the same time.
        /// </summary>
        public IEnumerable<ValueTuple<string, object>> GetCurrentInfo()
        {
            var ret = new List<ValueTuple<string, object>>();
            foreach (var item in _statusDict)
            {
                ret.Add(new ValueTuple<string, object>(item.Key, item.Value));
            }

            return ret;
        }

        public void Remove(string key)
        {
            _statusDict.TryRemove(key, out var _);
        }
    }
}
