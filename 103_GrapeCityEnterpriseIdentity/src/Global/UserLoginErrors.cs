/*
 * Keeps login error records in one process-wide concurrent dictionary keyed by each record's
 * generated Id, so a caller can store a user's errors and fetch them later by that key. Each
 * record gets a GUID id and a UTC creation time when it is built. Remove drops one entry, and
 * RemoveExpired clears out entries older than a given period.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Global
{
    public class UserLoginError
    {
        public string Id { get; set; }

        public string UserName { get; set; }

        public bool RememberLogin { get; set; }

        public Dictionary<string, string> Errors { get; set; }

        public DateTime CreateTime { get; set; }

        protected UserLoginError()
        {
            // The "D" format gives the hyphenated 36-character GUID string that later serves as
            // the dictionary key.
            Id = Guid.NewGuid().ToString("D");
            CreateTime = DateTime.UtcNow;
        }

        public UserLoginError(string username, Dictionary<string, string> errors, bool rememberLogin = false)
            :this()
        {
            UserName = username;
            RememberLogin = rememberLogin;
            Errors = errors;
        }
    }

    public static class UserLoginErrors
    {
        private static ConcurrentDictionary<string, UserLoginError> _loginErrors = new ConcurrentDictionary<string, UserLoginError>();

        public static UserLoginError Get(string key)
        {
            if (_loginErrors.TryGetValue(key, out UserLoginError value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Any entry already stored under the same Id is removed first, and the result is whatever
        /// TryAdd returns for the new entry.
        /// </summary>
        public static bool AddOrUpdate(UserLoginError err)
        {
            if (_loginErrors.TryGetValue(err.Id, out _))
            {
                _loginErrors.TryRemove(err.Id, out _);
            }
            return _loginErrors.TryAdd(err.Id, err);
        }

        public static bool Remove(string key)
        {
            return _loginErrors.TryRemove(key, out _);
        }

        public static void RemoveExpired(TimeSpan expirePeriod)
        {
            // Entries whose UTC age exceeds the period, or whose value is null, are collected
            // first and then removed; with a 10-minute period, an entry created 11 minutes ago
            // goes and one created 9 minutes ago stays.
            List<string> keys = _loginErrors.Where(s => s.Value == null || DateTime.UtcNow - s.Value.CreateTime > expirePeriod)
                .Select(s=>s.Key).ToList();
            foreach (var key in keys)
            {
                _loginErrors.TryRemove(key, out _);
            }
        }
    }
}
