/*
 * Enforces per-module limits on concurrent logins for the report and dashboard modules by tracking
 * a heartbeat time for each session, keyed by user identity plus an optional browser identity. All
 * state lives in static concurrent dictionaries, so every instance shares it. A login maps the
 * user's claim roles to modules, checks each module's limit against the sessions still alive, and
 * then stamps a heartbeat. Later requests are valid while their heartbeat is under three minutes
 * old, and some calls also refresh it. The constructor starts a loop that reloads module limits
 * every three minutes, and validation calls trigger an hourly sweep of stale entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Grapecity.Enterprise.Server.Scheduler.Execution;

namespace Belrovan.Server.License
{
    internal class ConcurrentProvider : IConcurrenceProvider
    {
        private readonly WorkerTokenService _workerTokenService;

        private const string REPORT = "Report";
        private const string DASHBOARD = "Dashboard";

        /// <summary>
        /// Dictionary key for one session. The default struct equality compares both strings by
        /// value, and a null BrowserIdentity stands for a request that carried no browser identity.
        /// </summary>
        struct SingleCountIdentity               // 与用户产生session 1to1
        {
            public SingleCountIdentity(string userIdentity, string browserIdentity)
            {
                UserIdentity = userIdentity;
                BrowserIdentity = browserIdentity;
            }

            public string UserIdentity { get; set; }
            public string BrowserIdentity { get; set; }
        }

        /// <summary>
        /// Last heartbeat in UTC for each session. A session counts as alive while its heartbeat is
        /// younger than _expirePeriod and its user is not banned.
        /// </summary>
        private static readonly ConcurrentDictionary<SingleCountIdentity, DateTime> _singleCountBeatDict = new ConcurrentDictionary<SingleCountIdentity, DateTime>();
        /// <summary>
        /// Latest login details, keyed by UserIdentity.ToString(). A later login with the same user
        /// id and IP overwrites the earlier entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, LoggingUserInfo> _userinfoDict = new ConcurrentDictionary<string, LoggingUserInfo>();

        // 每个单点登陆的用户访问哪些模块(report 或 dashboard)
        private static readonly ConcurrentDictionary<SingleCountIdentity, IEnumerable<string>> _userModulesDict = new ConcurrentDictionary<SingleCountIdentity, IEnumerable<string>>();

        // 每个模块的自己的并发数 - 报表端和仪表板端可以独立设置自己的并发功能
        private static readonly ConcurrentDictionary<string, int?> _licenseCountDict = new ConcurrentDictionary<string, int?>(new[]
        {
            new KeyValuePair<string, int?>(REPORT, 0),
            new KeyValuePair<string, int?>(DASHBOARD, 0),
        });

        /// <summary>
        /// Links a module to the claim roles that grant it. A role list that contains any one of
        /// these claims means the session uses the module.
        /// </summary>
        class ModuleLicenseInfo
        {
            public string ModleName { get; set; }
            public string[] LicenseClaims { get; set; }
        }

        //make static this to avoid create new object after each refreshing and multithread crash.
        private static ConcurrentDictionary<string, ModuleLicenseInfo> _moduleRoleInfoDict =
            new ConcurrentDictionary<string, ModuleLicenseInfo>(new[]
            {
                new KeyValuePair<string, ModuleLicenseInfo>(REPORT, new ModuleLicenseInfo()
                {
                    ModleName = REPORT,
                    LicenseClaims = new[] { "create-report" , "view-report" },
                }),
                new KeyValuePair<string, ModuleLicenseInfo>(DASHBOARD, new ModuleLicenseInfo()
                {
                    ModleName = DASHBOARD,
                    LicenseClaims = new[] { "create-dashboard", "view-dashboard" },
                }),
            });

        /// <summary>
        /// Serves as the heartbeat validity window and as the ban duration. The sweep removes
        /// heartbeats older than twice this value, which is 6 minutes.
        /// </summary>
        private static readonly TimeSpan _expirePeriod = new TimeSpan(0, 3 /* minutes*/, 0);
        /// <summary>
        /// Time of the last successful service validation for each worker token. It lets repeated
        /// checks skip the service call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTime> _workerTokensDict
            = new ConcurrentDictionary<string, DateTime>();

        private static readonly TimeSpan _workerTotkenValidPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Together with _redundantClearInterval, this limits the stale-entry sweep to roughly one
        /// run per hour. The sweep is only triggered by validation calls.
        /// </summary>
        private static DateTime _lastClearDate = DateTime.UtcNow;
        private static TimeSpan _redundantClearInterval = new TimeSpan(1, 0, 0);

        /// <summary>
        /// Three minutes expressed in milliseconds, which is 180000, for Task.Delay.
        /// </summary>
        private static readonly int _LicenseCountRefreshIntervalMilliseconds = (int)(TimeSpan.FromMinutes(3).Ticks / TimeSpan.TicksPerMillisecond);

        // 记录已被撤销的用户
        private static readonly ConcurrentDictionary<string, DateTime> _bannedUserIdentities = new ConcurrentDictionary<string, DateTime>();

        /// <summary>
        /// Starts the limit-refresh loop without awaiting it. Every constructed instance starts its
        /// own loop, and all loops write the same static _licenseCountDict.
        /// </summary>
        public ConcurrentProvider(
            [FromServices] ILicenseStatusService licenseStatusService,
            [FromServices] WorkerTokenService workerTokenService
            )
        {
            _workerTokenService = workerTokenService;
            RefreshLicenseCountDictIntervalAsync(licenseStatusService);
        }

        public bool LicenseInfoInitialized { get; private set; }
        public int? AuthTime { get; private set; }

        /// <summary>
        /// A cached token that was validated less than 10 minutes ago passes without calling the
        /// service. Otherwise the service decides, and a success restamps the cache time.
        /// </summary>
        public bool IsValidWorkerToken(HttpContext httpContext, string workerToken)
        {
            if (_workerTokensDict.TryGetValue(workerToken, out var lastUpdateTime))
            {
                if (DateTime.UtcNow - lastUpdateTime < _workerTotkenValidPeriod)
                {
                    return true;
                }
            }

            // Always using now to check worker token for avoiding happening invalid worker token due to redundancy files
            var isValid = _workerTokenService.IsValid(workerToken);
            if (isValid) 
                _workerTokensDict[workerToken] = DateTime.UtcNow;

            return isValid;
        }

        private void UpdateUserAccess(SingleCountIdentity singleCountIdentity)
        {
            _singleCountBeatDict[singleCountIdentity] = DateTime.UtcNow;
        }

        /// <summary>
        /// Passes no action, so a valid session is reported but its heartbeat is not refreshed.
        /// </summary>
        public UserIdentityValidateResult ValidateUserIdentity(UserIdentity userIdentity, string browserIdentity)
        {
            return ValidateUserIdentityInteral(userIdentity, browserIdentity, null);
        }

        /// <summary>
        /// Checks against the limits only the modules this session did not already hold. For
        /// example, a session holding Report whose new roles grant Report and Dashboard is checked
        /// for Dashboard alone. On success the full new list replaces the old one, which can drop
        /// modules.
        /// </summary>
        private bool IsValidToUpdateUserModuleInfo(UserIdentity userIdentity, string browserIdentity, IEnumerable<string> roles)
        {
            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);
            var loggingOnUserModules = GetModulesFromLicenseClaims(roles);

            var newRequiredModules = _userModulesDict.TryGetValue(singleCountIdentity, out var modules)
                    ? loggingOnUserModules.Except(modules).ToArray()
                    : loggingOnUserModules.ToArray();

            if (newRequiredModules.Any())
            {
                if (!IsConcurrenceCountSufficientForModulesRequired(newRequiredModules))
                {
                    return false;
                }
            }

            _userModulesDict[singleCountIdentity] = loggingOnUserModules;

            return true;
        }

        /// <summary>
        /// If the new modules would exceed a limit, this returns Expired and leaves the heartbeat
        /// alone. Otherwise it validates and refreshes the heartbeat of a valid session.
        /// </summary>
        public UserIdentityValidateResult UpdateUserIdentityWhenValid(UserIdentity userIdentity, string browserIdentity, IEnumerable<string> claimRoles)
        {
            if (!IsValidToUpdateUserModuleInfo(userIdentity, browserIdentity, claimRoles))
            {
                return UserIdentityValidateResult.Expired;
            }

            return ValidateUserIdentityInteral(userIdentity, browserIdentity, UpdateUserAccess);
        }

        private UserIdentityValidateResult ValidateUserIdentityInteral(UserIdentity userIdentity, string browserIdentity, Action<SingleCountIdentity> validAction)
        {
            var result = ValidateUserIdentityInteralImpl(userIdentity, browserIdentity, validAction);
            ClearRedundantUserBeatData();
            return result;
        }

        /// <summary>
        /// The ban check runs first, so a banned user gets Banned even with a fresh heartbeat. An
        /// unknown session that has a browser identity is Expired. An unknown session without one
        /// is Valid when the same user has a fresh browser session, and that path does not refresh
        /// any heartbeat.
        /// </summary>
        private UserIdentityValidateResult ValidateUserIdentityInteralImpl(UserIdentity userIdentity, string browserIdentity, Action<SingleCountIdentity> validAction)
        {
            var userIdentityStr = userIdentity.ToString();

            if (_bannedUserIdentities.TryGetValue(userIdentityStr, out var bannedDate) && IsDateTimeValid(bannedDate))
            {
                return UserIdentityValidateResult.Banned;
            }

            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);

            if (!_singleCountBeatDict.TryGetValue(singleCountIdentity, out var dateTime))
            {
                if (browserIdentity != null)
                {
                    return UserIdentityValidateResult.Expired;
                }

                if (HasAlternativeValidDate(userIdentityStr))
                {
                    return UserIdentityValidateResult.Valid;
                }

                return UserIdentityValidateResult.Expired;
            }

            if (IsDateTimeValid(dateTime))
            {
                validAction?.Invoke(singleCountIdentity);
                return UserIdentityValidateResult.Valid;
            }
            else
            {
                return UserIdentityValidateResult.Expired;
            }
        }

        /// <summary>
        /// Sends the prune to a background task and returns at once. Heartbeats older than 6
        /// minutes and worker tokens older than 20 minutes are removed. Keys are copied with
        /// ToArray before enumerating, and each entry is re-read with TryGetValue in case another
        /// thread removed it.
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
                        if (DateTime.UtcNow - dateTime > (_expirePeriod * 2))
                        {
                            _singleCountBeatDict.TryRemove(singleCountIdentity, out _);
                        }
                    }
                }

                foreach (var workerToken in _workerTokensDict.Keys.ToArray())
                {
                    if (_workerTokensDict.TryGetValue(workerToken, out var lastTime))
                    {
                        if (DateTime.UtcNow - lastTime > (_workerTotkenValidPeriod * 2))
                        {
                            _workerTokensDict.TryRemove(workerToken, out _);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The comparison is strict, so a heartbeat exactly 3 minutes old is already expired.
        /// </summary>
        private bool IsDateTimeValid(DateTime dateTime)
        {
            return DateTime.UtcNow - dateTime < _expirePeriod;
        }

        /// <summary>
        /// Refreshes once immediately, then again every three minutes, for as long as the process
        /// runs.
        /// </summary>
        private async Task RefreshLicenseCountDictIntervalAsync(ILicenseStatusService licenseStatusService)
        {
            while (true)
            {
                await RefreshLicenseCountDictImplAsync(licenseStatusService);

                await Task.Delay(_LicenseCountRefreshIntervalMilliseconds);
            }
        }

        /// <summary>
        /// A null status leaves the current limits untouched. A module absent from the status is
        /// set to null, which the count check treats as unlimited.
        /// </summary>
        private async Task<bool> RefreshLicenseCountDictImplAsync(ILicenseStatusService licenseStatusService)
        {
            var result = await licenseStatusService.GetLicenseStatusAsync();

            if (result == null)
            {
                return false;
            }

            foreach (var moduleLicenseCount in _licenseCountDict.Keys)
            {
                if (result.TryGetValue(moduleLicenseCount, out var moduleConcurrentCount))
                {
                    _licenseCountDict[moduleLicenseCount] = moduleConcurrentCount;
                }
                else
                {
                    _licenseCountDict[moduleLicenseCount] = default;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a deferred LINQ query over the captured roles, not a materialized list. Callers
        /// that store it re-run the Intersect every time they enumerate it.
        /// </summary>
        private IEnumerable<string> GetModulesFromLicenseClaims(IEnumerable<string> roles)
        {
            return _moduleRoleInfoDict
                .Where(s => s.Value.LicenseClaims.Intersect(roles).Any())
                .Select(s => s.Key);
        }

        /// <summary>
        /// Counts alive sessions only. When a user has any session with a browser identity, that
        /// user's browser-less session is left out. For each module, a null or -1 limit is skipped.
        /// Otherwise, with a limit of 2 and two alive sessions already holding Report, the count of
        /// 2 is not below 2, so the result is false. The initial limit of 0 rejects every session
        /// that needs a module until the first refresh arrives.
        /// </summary>
        private bool IsConcurrenceCountSufficientForModulesRequired(IEnumerable<string> loggingOnUserModules)
        {
            var allSingleCountIdentitiesFromValidUser = _singleCountBeatDict
                .Where(s => IsUserAlive(s.Key.UserIdentity, s.Value))
                .Select(s => s.Key)
                .GroupBy(s => s.UserIdentity)
                .Select(s => s.Any(b => b.BrowserIdentity != null) ? s.Where(c => c.BrowserIdentity != null) : s)     // 对于浏览器Identity为null的，不考虑
                .SelectMany(s => s)
                .ToArray();

            foreach (var module in loggingOnUserModules)
            {
                var concurrentCountForModuleSettup = _licenseCountDict[module];

                if (concurrentCountForModuleSettup != -1 && concurrentCountForModuleSettup != null)
                {
                    // A session that logs in again while its own heartbeat is still fresh is
                    // included in this count.
                    var sessionWithModuleCount = allSingleCountIdentitiesFromValidUser.Count(s => _userModulesDict[s].Contains(module));

                    // 超过服务器端配置的并发数
                    if (sessionWithModuleCount >= concurrentCountForModuleSettup)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// An identity needs both a user id and an IP. Without either it is refused by login and
        /// ban.
        /// </summary>
        private bool IsUserIdentityInvalid(UserIdentity userIdentity)
        {
            return string.IsNullOrEmpty(userIdentity.UserId) || string.IsNullOrEmpty(userIdentity.Ip);
        }

        /// <summary>
        /// Maps an empty browser identity to null, so "" and null produce the same session key.
        /// </summary>
        private SingleCountIdentity GetSingleCountIdentity(UserIdentity userIdentity, string browserIdentity)
        {
            return new SingleCountIdentity(userIdentity.ToString(), string.IsNullOrEmpty(browserIdentity) ? null : browserIdentity);
        }

        /// <summary>
        /// 如果浏览器端的同一个用户没有切换浏览器（关闭后重新开启），或者浏览器端将用户标识删除，那么保持用户在线状态用户请求中的浏览器Identity为null
        /// 在这种情况下应该判断是否存在有效的请求连接，判断规则可以是userIdentity相同，但是浏览器Identity不为null的相关连接
        /// </summary>
        /// <param name="userIdentity"></param>
        /// <returns></returns>
        private bool HasAlternativeValidDate(string userIdentity)
        {
            // Uses the newest heartbeat among the user's browser sessions. A key removed between
            // the snapshot and the lookup becomes DateTime.MinValue, which counts as expired.
            var validsCandidate = _singleCountBeatDict.Keys
                .Where(s => s.UserIdentity == userIdentity && s.BrowserIdentity != null)
                .ToArray();

            if (validsCandidate.Any())
            {
                var maxDate = validsCandidate
                    .Select(s => _singleCountBeatDict.TryGetValue(s, out var date) ? date : DateTime.MinValue)
                    .Max();

                if (IsDateTimeValid(maxDate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The modules are stored before the decision, so a rejected attempt still leaves a module
        /// entry. The limit check is skipped for a paired request: a browser-less request while the
        /// user has a fresh browser session, or a browser request when no browser session is fresh
        /// but the browser-less session is. On success the heartbeat is stamped and the login
        /// details are stored.
        /// </summary>
        public bool TryForNewLoggingIn(UserIdentity userIdentity, string userName, IEnumerable<string> claimRoles, string userAgent, string browserIdentity)
        {
            if (IsUserIdentityInvalid(userIdentity))
            {
                return false;
            }

            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);

            var modelues = GetModulesFromLicenseClaims(claimRoles);
            _userModulesDict[singleCountIdentity] = modelues;

            bool isRemoteExecutionUser = false;
            if (singleCountIdentity.BrowserIdentity == null)
            {
                isRemoteExecutionUser = HasAlternativeValidDate(singleCountIdentity.UserIdentity);
            }
            else
            {
                var hasValidBrowserInfo = _singleCountBeatDict
                    .Where(s => s.Key.UserIdentity == singleCountIdentity.UserIdentity && s.Key.BrowserIdentity != null)
                    .Any(s => IsDateTimeValid(s.Value));

                if (!hasValidBrowserInfo)
                {
                    var ss = GetSingleCountIdentity(userIdentity, null);
                    isRemoteExecutionUser = _singleCountBeatDict.TryGetValue(ss, out var dd) && IsDateTimeValid(dd);
                }
            }

            if (isRemoteExecutionUser || IsConcurrenceCountSufficientForModulesRequired(modelues))
            {
                // Keyed by user id and IP, so the user name and user agent shown later come from
                // the most recent login.
                var userInfo = new LoggingUserInfo()
                {
                    UserId = userIdentity.UserId,
                    UserName = userName,
                    UserAgent = userAgent,
                    Ip = userIdentity.Ip,
                    LoginDate = DateTime.UtcNow
                };

                UpdateUserAccess(singleCountIdentity);

                _userinfoDict[userIdentity.ToString()] = userInfo;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces one row per alive user identity. BrowserCount counts the sessions that have a
        /// browser identity, or all sessions when there are none. Without a stored login the detail
        /// fields stay null, and Modules is not set here.
        /// </summary>
        public ConcurrenceModel[] GetConcurrenceModel()
        {
            var userConcurrents = _singleCountBeatDict
                .Where(s => IsUserAlive(s.Key.UserIdentity, s.Value))
                .Select(s => s.Key)
                .GroupBy(s => s.UserIdentity)
                .Select(s => {
                    var browserCount = s.Any(v => v.BrowserIdentity != null) ? s.Count(v => v.BrowserIdentity != null) : s.Count();
                    var userIdentityKey = s.Key;
                    _userinfoDict.TryGetValue(userIdentityKey, out var userInfo);

                    return new ConcurrenceModel
                    {
                        IpAddress = GetDisplayIP(userInfo?.Ip),
                        IpRaw = userInfo?.Ip,
                        LoginDate = userInfo?.LoginDate,
                        UserAgent = userInfo?.UserAgent,
                        UserId = userInfo?.UserId,
                        UserName = userInfo?.UserName,
                        BrowserCount = browserCount
                    };
                })
                .OrderBy(s => s.UserId)
                .ToArray();

            return userConcurrents;
        }

        private static string GetDisplayIP(string ipStr)
        {
            if (!IPAddress.TryParse(ipStr, out var address))
                return ipStr;
            if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                if (IPAddress.IsLoopback(address)) return "127.0.0.1";
                return address.MapToIPv4().ToString();
            }
            return ipStr;
        }

        /// <summary>
        /// First prunes bans older than 3 minutes, then stamps this one. The ban blocks validation
        /// and removes the user from alive counts for 3 minutes, but it deletes no heartbeats.
        /// </summary>
        public bool BanUserIdentity(UserIdentity userIdentity)
        {
            if (IsUserIdentityInvalid(userIdentity))
            {
                return false;
            }

            foreach (var bannedInfo in _bannedUserIdentities.Keys.ToArray())
            {
                if (_bannedUserIdentities.TryGetValue(bannedInfo, out var dateTime))
                {
                    if (DateTime.UtcNow - dateTime > (_expirePeriod))
                    {
                        _bannedUserIdentities.TryRemove(bannedInfo, out _);
                    }
                }
            }

            _bannedUserIdentities[userIdentity.ToString()] = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Stamps the heartbeat unconditionally, with no ban check, limit check or module update.
        /// </summary>
        public void UpdateUserAccessTime(UserIdentity userIdentity, string browserIdentity)
        {
            var singleCountIdentity = GetSingleCountIdentity(userIdentity, browserIdentity);
            UpdateUserAccess(singleCountIdentity);
        }

        private bool IsUserAlive(string userIdentity, DateTime lastBeatDate)
        {
            return IsDateTimeValid(lastBeatDate) && !IsUserBanned(userIdentity);
        }

        private bool IsUserBanned(string userIdentity)
        {
            return _bannedUserIdentities.TryGetValue(userIdentity, out var userBandDate) && IsDateTimeValid(userBandDate);
        }
    }
}
