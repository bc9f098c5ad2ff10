/*
 * Tracks live portal sessions in static dictionaries shared by every instance, and admits or
 * refuses logins against per-module license limits. Each session key pairs a user-and-IP string
 * with an optional browser identity and maps to its last heartbeat, which stays live for three
 * minutes. TryForNewLoggingIn stores the user's modules, lets the login through if it joins a live
 * session or the module counts have room, then records the heartbeat and login details. The two
 * validate methods check a key later, one also refreshing its heartbeat, and both can start an
 * hourly background purge.
 */
using Belrovan.Portal.License;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using Microsoft.AspNetCore.Http;
using Belrovan.Portal.Backend;

namespace Belrovan.Portal.License
{
    internal class ConcurrentProvider : IConcurrenceProvider
    {
        private const string REPORT = "Report";
        private const string DASHBOARD = "Dashboard";

        private static object _lockObj = new object();
        private static readonly ConcurrentDictionary<SingleCountIdentity, DateTime> _singleCountBeatDict = new ConcurrentDictionary<SingleCountIdentity, DateTime>();
        private static readonly ConcurrentDictionary<string, LoggingUserInfo> _userinfoDict = new ConcurrentDictionary<string, LoggingUserInfo>();
        private static readonly ConcurrentDictionary<string, IEnumerable<string>> _userModulesDict = new ConcurrentDictionary<string, IEnumerable<string>>();
        /// <summary>
        /// Limits per module. Both start at 0, so a module user is refused until
        /// UpdateLicenseCountIfNecessary loads counts, because any count is &gt;= 0. Null and -1
        /// both mean no limit.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int?> _licenseCountDict = new ConcurrentDictionary<string, int?>(new[] { new KeyValuePair<string, int?>(REPORT, 0), new KeyValuePair<string, int?>(DASHBOARD, 0) });
        /// <summary>
        /// A user gets a module when any of the user's roles equals one of that module's claims.
        /// </summary>
        private static ConcurrentDictionary<string, ModuleLicenseInfo> _moduRoleInfoDict = new ConcurrentDictionary<string, ModuleLicenseInfo>(
           new[] { new KeyValuePair<string, ModuleLicenseInfo>(REPORT, new ModuleLicenseInfo { ModleName = REPORT,LicenseClaims=new []{ "create-report","view-report"} }),
                            new KeyValuePair<string, ModuleLicenseInfo>(DASHBOARD, new ModuleLicenseInfo { ModleName = DASHBOARD,LicenseClaims=new []{ "create-dashboard","view-dashboard"}})
           }
       );
        private class ModuleLicenseInfo
        {
            public string ModleName { get; set; }
            public string[] LicenseClaims { get; set; }
        }

        /// <summary>
        /// Three minutes is both the heartbeat lifetime and the ban lifetime. The purge drops
        /// heartbeats older than twice this, six minutes.
        /// </summary>
        private static readonly TimeSpan _expirePeriod = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Maps a worker token to the time the backend last accepted it. The purge drops entries
        /// older than 20 minutes.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTime> _workerTokensDict = new ConcurrentDictionary<string, DateTime>();
        private static readonly TimeSpan _workerTotkenValidPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Default struct equality compares both strings, so a key with a null browser identity is
        /// separate from any key with one.
        /// </summary>
        private struct SingleCountIdentity
        {
            public SingleCountIdentity(string userIdentity, string browserIdentity)
            {
                UserIdentity = userIdentity;
                BrowserIdentity = browserIdentity;
            }
            public string UserIdentity { get; set; }
            public string BrowserIdentity { get; set; }
        }

        public bool LicenseInfoInitialized { get; private set; }

        /// <summary>
        /// Last accepted auth_time. Counts are replaced only by a strictly larger value.
        /// </summary>
        public int? AuthTime { get; private set; }

        /// <summary>
        /// A cached token younger than ten minutes is accepted without a backend call. Rejections
        /// are not cached, so each retry of a bad token calls the backend again.
        /// </summary>
        public async Task<bool> IsValidWorkerToken(HttpContext httpContext, string workerToken)
        {
            if (_workerTokensDict.TryGetValue(workerToken, out var dateTime))
            {
                if (DateTime.UtcNow - dateTime < _workerTotkenValidPeriod)
                {
                    return true;
                }
            }

            var valid = await BackendClient.ValidateWorkerTokens(httpContext, workerToken);
            if (valid)
            {
                _workerTokensDict[workerToken] = DateTime.UtcNow;
            }

            return valid;
        }

        private void UpdateUserAccess(SingleCountIdentity singleCountIdentity)
        {
            _singleCountBeatDict[singleCountIdentity] = DateTime.UtcNow;
        }

        /// <summary>
        /// Set when the type initializes, so the first purge can run only an hour after that.
        /// </summary>
        private static DateTime _lastClearDate = DateTime.UtcNow;
        private static TimeSpan _redundantClearInterval = new TimeSpan(1, 0, 0);


        public UserIdentityValidateResult ValidateUserIdentity(UserIdentity userIdentity, string browserIdentity)
        {
            return ValidateUserIdentityInteral(userIdentity, browserIdentity, null);
        }

        public UserIdentityValidateResult UpdateUserIdentityWhenValid(UserIdentity userIdentity, string browserIdentity)
        {
            return ValidateUserIdentityInteral(userIdentity, browserIdentity, UpdateUserAccess);
        }

        /// <summary>
        /// The purge check runs after every validation, whatever the result.
        /// </summary>
        private UserIdentityValidateResult ValidateUserIdentityInteral(UserIdentity userIdentity, string browserIdentity, Action<SingleCountIdentity> validAction)
        {
            var result = ValidateUserIdentityInteralImpl(userIdentity, browserIdentity, validAction);
            ClearRedundantUserBeatData();
            return result;
        }

        /// <summary>
        /// A ban under three minutes old wins. An unknown key with a browser identity is Expired.
        /// An empty browserIdentity also counts as present here, since the test reads the raw
        /// argument. An unknown browserless key borrows liveness from the identity's browser-bound
        /// keys without refreshing them. A known key is valid only while its beat is fresh. For
        /// example, a beat at 10:00 is valid at 10:02 and expired at 10:03, because the test is
        /// strict.
        /// </summary>
        private UserIdentityValidateResult ValidateUserIdentityInteralImpl(UserIdentity userIdentity, string browserIdentity, Action<SingleCountIdentity> validAction)
        {
            var identity = userIdentity.ToString();
            if (_bannedUserIdentities.TryGetValue(identity, out var banDateTime) && IsDateTimeValid(banDateTime))
            {
                return UserIdentityValidateResult.Banned;
            }

            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);
            if (!_singleCountBeatDict.TryGetValue(singleCountIdentity, out var lastDateTime))
            {
                if (browserIdentity != null)
                {
                    return UserIdentityValidateResult.Expired;
                }

                if (!HasAlternativeValidDate(identity))
                {
                    return UserIdentityValidateResult.Expired;
                }
                return UserIdentityValidateResult.Valid;
            }

            if (IsDateTimeValid(lastDateTime))
            {
                validAction?.Invoke(singleCountIdentity);
                return UserIdentityValidateResult.Valid;
            }
            return UserIdentityValidateResult.Expired;
        }

        /// <summary>
        /// The hourly gate reads _lastClearDate, and the task resets it when it runs. Keys are
        /// copied with ToArray first. The value is then read again because another thread may
        /// already have removed the entry.
        /// </summary>
        private void ClearRedundantUserBeatData()
        {
            if (DateTime.UtcNow - _lastClearDate < _redundantClearInterval)
            {
                return;
            }

            Task.Run(() =>
            {
                _lastClearDate = DateTime.UtcNow;
                foreach (var singleCountIdentity in _singleCountBeatDict.Keys.ToArray())
                {
                    if (_singleCountBeatDict.TryGetValue(singleCountIdentity, out var dateTime))
                    {
                        // Entries between three and six minutes old stay in the dictionary but
                        // already count as expired.
                        if (DateTime.UtcNow - dateTime > _expirePeriod * 2)
                        {
                            _singleCountBeatDict.TryRemove(singleCountIdentity, out var dt);
                        }
                    }
                }

                foreach (var workerToken in _workerTokensDict.Keys.ToArray())
                {
                    if (_workerTokensDict.TryGetValue(workerToken, out var dateTime))
                    {
                        if (DateTime.UtcNow - dateTime > _workerTotkenValidPeriod * 2)
                        {
                            _workerTokensDict.TryRemove(workerToken, out var dt);
                        }
                    }
                }
            });
        }

        private bool IsDateTimeValid(DateTime dateTime)
        {
            return DateTime.UtcNow - dateTime < _expirePeriod;
        }

        /// <summary>
        /// Keeps beats that are fresh and not banned, then groups them by user-and-IP string. A
        /// group counts only its browser-bound keys if it has any, otherwise its single browserless
        /// key. The groups are then summed per user id from _userinfoDict. Example: user u1 has
        /// browsers b1 and b2 plus a browserless key on IP A, and only a browserless key on IP B.
        /// That gives 2 + 1 = 3. The username field holds the user id.
        /// </summary>
        public IEnumerable<(string username, int concurrence)> GetUserActivingStatus()
        {

            return _singleCountBeatDict
                .Where(s => IsUserAlive(s.Key.UserIdentity, s.Value))
                .Select(s => s.Key)
                .GroupBy(s => s.UserIdentity)
                .Select(s => (s.Key, s.Any(a =>a.BrowserIdentity!=null) ? s.Count(c => c.BrowserIdentity != null) : s.Count()))
                .GroupBy(s => _userinfoDict[s.Key].UserId)
                .Select(s => (s.Key, s.Sum(v => v.Item2)))
                .ToArray();
        }

        /// <summary>
        /// A non-numeric auth_time, or one not newer than AuthTime, is ignored. The newness test
        /// runs again inside the lock so that two racing callers cannot both apply. Only the known
        /// module keys change: each takes its count from input, or null if input lacks it. Example:
        /// AuthTime 100, auth_time "101", input {Report:5} gives Report 5, Dashboard null.
        /// </summary>
        public void UpdateLicenseCountIfNecessary(Dictionary<string, int> input, string auth_time)
        {
            if (!int.TryParse(auth_time, out var newAuthTime))
            {
                return;
            }

            if (AuthTime.HasValue && newAuthTime <= AuthTime.GetValueOrDefault())
            {
                return;
            }

            lock (_lockObj)
            {
                if (!AuthTime.HasValue || newAuthTime > AuthTime.GetValueOrDefault())
                {
                    foreach (var e in _licenseCountDict.Keys)
                    {
                        if (input != null && input.TryGetValue(e, out var count))
                        {
                            _licenseCountDict[e] = count;
                        }
                        else
                        {
                            _licenseCountDict[e] = null;
                        }
                    }

                    AuthTime = newAuthTime;
                }
            }
        }

        /// <summary>
        /// Stored by plain user id. The stored sequence is a lazy query, so it is evaluated again
        /// against the captured roles on every enumeration.
        /// </summary>
        public void UpdateUserModuleInfo(string user, IEnumerable<string> roles)
        {
            var modules = GetModulesFromLicenseClaims(roles);
            _userModulesDict[user] = modules;
        }

        private IEnumerable<string> GetModulesFromLicenseClaims(IEnumerable<string> roles)
        {
            return _moduRoleInfoDict.Where(s => s.Value.LicenseClaims.Intersect(roles).Any()).Select(s => s.Key);
        }

        /// <summary>
        /// Each of the user's modules with a numeric limit other than -1 sums the live sessions of
        /// all users holding that module, the caller's own included. Reaching the limit refuses the
        /// login. For example, a Report limit of 5 with 5 live Report sessions gives false. A user
        /// with no modules always passes.
        /// </summary>
        private bool IsConcurrenceCountSufficientForLoggingUser(string user)
        {
            var modules = _userModulesDict[user];
            var userStatus = GetUserActivingStatus();
            foreach (var module in modules)
            {
                var licenseCount = _licenseCountDict[module];
                if (licenseCount != -1 && licenseCount != null)
                {
                    var count = userStatus.Where(s => _userModulesDict[s.username].Contains(module)).Sum(s => s.concurrence);
                    if (count >= licenseCount)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool IsUserIdentityInvalid(UserIdentity userIdentity)
        {
            return string.IsNullOrEmpty(userIdentity.UserId) || string.IsNullOrEmpty(userIdentity.Ip);
        }

        /// <summary>
        /// Empty and null browser identities map to the same browserless key.
        /// </summary>
        private SingleCountIdentity GetSingleCountIdentity(UserIdentity userIdentity, string browserIdentity)
        {
            return new SingleCountIdentity(userIdentity.ToString(), string.IsNullOrEmpty(browserIdentity) ? null : browserIdentity);
        }

        /// <summary>
        /// Takes the newest beat among this identity's browser-bound keys. A key removed in the
        /// meantime reads as MinValue, which counts as expired.
        /// </summary>
        private bool HasAlternativeValidDate(string userIdentity)
        {
            var allSingleCountIdentites = _singleCountBeatDict.Keys
                .Where(s => s.UserIdentity == userIdentity && s.BrowserIdentity != null)
                .ToArray();

            if (allSingleCountIdentites.Any())
            {
                var maxDateTime = allSingleCountIdentites.Select(s => _singleCountBeatDict.TryGetValue(s, out var dateTime) ? dateTime : DateTime.MinValue).Max();
                if (IsDateTimeValid(maxDateTime))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// isValid marks a login that joins a session already counted. Without a browser identity,
        /// any live browser-bound key qualifies. With one, it qualifies only when no browser-bound
        /// key is live and the browserless key is. The new browser key then replaces that key in
        /// the count, so the total is unchanged. A second browser beside a live one gets no such
        /// pass and must fit the limit.
        /// </summary>
        public bool TryForNewLoggingIn(UserIdentity userIdentity, string userName, IEnumerable<string> claimRoles, string userAgent,string browserIdentity)
        {
            if (IsUserIdentityInvalid(userIdentity))
            {
                return false;
            }

            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);

            // Modules are stored before the limit check, so the check uses the new claims. They
            // stay stored even if the login is refused.
            UpdateUserModuleInfo(userIdentity.UserId, claimRoles);

            bool isValid = false;
            if (singleCountIdentity.BrowserIdentity == null)
            {
                isValid = HasAlternativeValidDate(singleCountIdentity.UserIdentity);
            }
            else
            {
                var hasValidDate = _singleCountBeatDict.Where(s => s.Key.UserIdentity == singleCountIdentity.UserIdentity && s.Key.BrowserIdentity != null && IsDateTimeValid(s.Value)).Any();
                if (!hasValidDate)
                {
                    var nullDeviceIdentity = GetSingleCountIdentity(userIdentity, null);
                    if (_singleCountBeatDict.TryGetValue(nullDeviceIdentity, out var dateTime) && IsDateTimeValid(dateTime))
                    {
                        isValid = true;
                    }
                }
            }

            if (isValid || IsConcurrenceCountSufficientForLoggingUser(userIdentity.UserId))
            {
                LoggingUserInfo loggingUser = new LoggingUserInfo
                {
                    UserId = userIdentity.UserId,
                    UserName = userName,
                    UserAgent= userAgent,
                    Ip = userIdentity.Ip,
                    LoginDate = DateTime.UtcNow,
                };

                UpdateUserAccess(singleCountIdentity);

                // Keyed by user-and-IP string. GetUserActivingStatus reads this key to find the
                // user id.
                _userinfoDict[userIdentity.ToString()] = loggingUser;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same liveness filter and per-key counting as GetUserActivingStatus. It gives
        /// one row per user-and-IP string, not per user. Rows with no stored login info get null
        /// fields and look up modules under an empty id.
        /// </summary>
        public ConcurrenceModel[] GetConcurrenceModel()
        {
            var rets = _singleCountBeatDict.Where(s => IsUserAlive(s.Key.UserIdentity, s.Value))
                .Select(s => s.Key)
                .GroupBy(s => s.UserIdentity)
                .Select(s =>
                {
                    var count = s.Any(v => v.BrowserIdentity!=null) ? s.Count(v => v.BrowserIdentity != null) : s.Count();
                    var loginUserId = s.Key;
                    _userinfoDict.TryGetValue(loginUserId, out var loggingUserInfo);
                    var userId = loggingUserInfo?.UserId ?? string.Empty;
                    _userModulesDict.TryGetValue(userId, out var modules);
                    return new ConcurrenceModel
                    {
                        IpAddress = GetDisplayIP(loggingUserInfo?.Ip),
                        IpRaw= loggingUserInfo?.Ip,
                        LoginDate = loggingUserInfo?.LoginDate,
                        UserAgent=loggingUserInfo?.UserAgent,
                        UserId = loggingUserInfo?.UserId,
                        UserName = loggingUserInfo?.UserName,
                        BrowserCount = count,
                        Modules = modules==null?null:modules.ToArray(),
                    };
                })
                .OrderBy(s => s.UserId)
                .ToArray();
            return rets;
        }

        private static string GetDisplayIP(string ipStr)
        {
            if (IPAddress.TryParse(ipStr, out var ipAddress))
            {
                if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                {
                    if (IPAddress.IsLoopback(ipAddress))
                    {
                        return "127.0.0.1";
                    }

                    return ipAddress.MapToIPv4().ToString();
                }
            }

            return ipStr;
        }

        /// <summary>
        /// Refuses identities missing a user id or IP. It prunes bans older than three minutes and
        /// then stamps this one. Heartbeats are kept, but the ban hides them from status and makes
        /// validation return Banned until it lapses.
        /// </summary>
        public bool BanUserIdentity(UserIdentity userIdentity)
        {
            if (IsUserIdentityInvalid(userIdentity))
            {
                return false;
            }

            foreach (var identity in _bannedUserIdentities.Keys.ToArray())
            {
                if (_bannedUserIdentities.TryGetValue(identity, out var dateTime) && DateTime.UtcNow - dateTime > _expirePeriod)
                {
                    _bannedUserIdentities.TryRemove(identity, out var dt);
                }
            }

            _bannedUserIdentities[userIdentity.ToString()] = DateTime.UtcNow;

            return true;
        }

        private static readonly ConcurrentDictionary<string, DateTime> _bannedUserIdentities = new ConcurrentDictionary<string, DateTime>();

        private bool IsUserAlive(string userIdentity, DateTime lastBeatDate)
        {
            return IsDateTimeValid(lastBeatDate) && !IsUserBanned(userIdentity);
        }

        private bool IsUserBanned(string userIdentity)
        {
            return _bannedUserIdentities.TryGetValue(userIdentity, out var bannedDate) && IsDateTimeValid(bannedDate);
        }
    }
}
