/*
 * Holds template records in one process-wide concurrent map under newly generated GUID string
 * keys. The key is handed back to the caller for later lookup, replacement or removal, and a sweep
 * removes entries that are null or whose CreationTime is older than a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Global
{
    public static class UserTemplates
    {
        private static ConcurrentDictionary<string, UserTemplateInfo> _data = new ConcurrentDictionary<string, UserTemplateInfo>();

        public static UserTemplateInfo Get(string key)
        {
            if (!_data.TryGetValue(key, out UserTemplateInfo templateInfo))
            {
                return null;
            }
            else
            {
                return templateInfo;
            }
        }

        /// <summary>
        /// Returns the new key, or null if TryAdd fails.
        /// </summary>
        public static string Add(UserTemplateInfo templateInfo)
        {
            string key = Guid.NewGuid().ToString();

            if (!_data.TryAdd(key, templateInfo))
            {
                return null;
            }

            return key;
        }

        /// <summary>
        /// Replaces only an existing entry and returns false when the key is missing. TryUpdate
        /// also returns false if the stored value no longer equals the one just read, for example
        /// when another thread updated it in between.
        /// </summary>
        public static bool Update(string key, UserTemplateInfo templateInfo)
        {
            if (!_data.TryGetValue(key, out var oldInfo))
            {
                return false;
            }

            return _data.TryUpdate(key, templateInfo, oldInfo);
        }

        public static void Remove(string key)
        {
            // A missing key is ignored.
            _ = _data.TryRemove(key, out _);
        }

        public static void RemoveExpired(TimeSpan timeoutSpan)
        {
            // 清除已过期的模板
            var expiredToIdList = _data.Where(d => d.Value == null || DateTime.UtcNow - d.Value.CreationTime > timeoutSpan);
            // Entries are removed by key as the lazy query yields them.
            foreach (var pair in expiredToIdList)
            {
                _data.TryRemove(pair.Key, out _);
            }
        }

    }
}
