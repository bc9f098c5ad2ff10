/*
 * Keeps login session records in one process-wide concurrent map keyed by each session's Id. The
 * methods look up, replace and remove records, and a sweep drops entries that are null or older
 * than a given age.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Global
{
    public static class UserLoginSessions
    {
        private static ConcurrentDictionary<string, UserLoginSessionInfo> _loginSessions = new ConcurrentDictionary<string, UserLoginSessionInfo>();

        /// <summary>
        /// Returns null when the key is absent; a null key makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static UserLoginSessionInfo Get(string key)
        {
            if (!_loginSessions.TryGetValue(key, out UserLoginSessionInfo sessionInfo))
            {
                return null;
            }
            else
            {
                return sessionInfo;
            }
        }

        /// <summary>
        /// Any entry with the same Id is removed first so that TryAdd stores the new object. The
        /// result is false if another thread adds that Id in between.
        /// </summary>
        public static bool AddOrUpdate(UserLoginSessionInfo session)
        {
            if (_loginSessions.TryGetValue(session.Id, out _))
            {
                _loginSessions.TryRemove(session.Id, out _);
            }

            return _loginSessions.TryAdd(session.Id, session);
        }

        public static bool Remove(string key)
        {
            return _loginSessions.TryRemove(key, out _);
        }

        public static void RemoveExpired(TimeSpan expirePeriod)
        {
            // 清除已过期的会话
            var expiredToIdList = _loginSessions.Where(s => s.Value == null || (DateTime.UtcNow - s.Value.CreateTime) > expirePeriod).Select(s => s.Key);
            // Age is counted from CreateTime to UtcNow: a record created 40 minutes ago is removed
            // under a 30-minute period. The lazy query is enumerated while removing, which the
            // ConcurrentDictionary enumerator allows.
            foreach (var id in expiredToIdList)
            {
                _loginSessions.TryRemove(id, out _);
            }
        }
    }
}
