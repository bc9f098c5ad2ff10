/*
 * Records failed and successful logins per user, or per user and provider, in the LoginLogs table
 * and decides from those rows whether an account is locked out. The constructor sets the lockout
 * window once per instance from a system-wide security setting, falling back to 60 minutes, while
 * the error limit is fixed at 5. Failures increment ErrorCount and stamp LastTryTimeUTC, successes
 * reset the count and stamp the time, and unlock methods reset the count but leave the time alone.
 * Usernames and provider ids are compared case-insensitively by upper-casing both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class LoginLogManagementService : ModelManagementServiceBase<string, LoginLogModel, LoginLogModel>, ILoginLogManagementService
    {
        /// <summary>
        /// Fixed at 5 by the constructor; a row counts as locked once ErrorCount reaches this value
        /// within the lock window.
        /// </summary>
        private readonly int _errorCountLimit;
        private readonly TimeSpan _timeLimit;

        public LoginLogManagementService(ISDbContext dbContext) : base(dbContext)
        {
            _errorCountLimit = 5;
            // Only the row with no tenant, plugin "SystemConfig" and group "SecuritySettings" is
            // read, so tenant-level rows never affect the window.
            var settingModel = dbContext.TenantSettings
                .FirstOrDefault(ts => ts.TenantId == null && ts.PluginKey == "SystemConfig" && ts.SettingsGroupKey == "SecuritySettings");
            var timeLimit = 60;
            // When the row or its text is missing, the 60-minute default stays; otherwise
            // LockedTime is taken as minutes, so 30 gives a 30-minute window.
            if (null != settingModel?.SettingsText)
            {
                var settingValue = JsonConvert.DeserializeObject<SystemConfigSecuritySettings>(settingModel.SettingsText);
                timeLimit = settingValue.LockedTime;
            }
            _timeLimit = TimeSpan.FromMinutes(timeLimit);
        }

        /// <summary>
        /// 锁定时间，单位分钟
        /// </summary>
        public int TimeLimit
        {
            // TotalMinutes is truncated to whole minutes by the cast.
            get { return (int)_timeLimit.TotalMinutes; }
        }

        public int ErrorCountLimit
        {
            get { return _errorCountLimit; }
        }

        /// <summary>
        /// Returned as an expression tree so Entity Framework can run the filter in the database;
        /// rows with an empty stored username or provider id never match.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<LoginLogModel, bool>> IsModelMatch(string username, string providerId)
        {
            return model => !string.IsNullOrEmpty(model.Username) && !string.IsNullOrEmpty(model.ProviderId) &&
                   model.Username.ToUpper() == username.ToUpper() && model.ProviderId.ToUpper() == providerId.ToUpper();
        }
        /// <summary>
        /// With limit 5 and a 60-minute window, a row with ErrorCount 5 and last try 59 minutes ago
        /// is locked, but at 61 minutes it is not. A null row or a window of zero or less means not
        /// locked.
        /// </summary>
        private bool IsLocked(LoginLogModel model)
        {
            return model != null && model.ErrorCount >= _errorCountLimit && _timeLimit > TimeSpan.FromMinutes(0) &&
                                 (DateTime.UtcNow - model.LastTryTimeUTC) < _timeLimit;
        }

        public Task<bool> IsAccountLockedAsync(string username, string providerId)
        {
            // Wraps the synchronous query in a thread-pool task.
            return Task.Run(() =>
            {
                var logModel = DbContext.LoginLogs.FirstOrDefault(IsModelMatch(username, providerId));
                return IsLocked(logModel);
            });
        }

        public Task<bool> IsAccountLockedAsync(string username)
        {
            return Task.Run(() =>
            {
                // Matches on username alone, so the first row found for that name, for any
                // provider, decides the result.
                var logModel = DbContext.LoginLogs.FirstOrDefault(l => null != l.Username && l.Username.ToUpper() == username.ToUpper());
                return IsLocked(logModel);
            });
        }

        /// <summary>
        /// Always returns true once the save finishes.
        /// </summary>
        public async Task<bool> LogFailAsync(string username, string providerId)
        {
            var loginLog = DbContext.LoginLogs.FirstOrDefault(IsModelMatch(username, providerId));
            if (loginLog == null)
            {
                var log = new LoginLogModel()
                {
                    ErrorCount = 1,
                    Username = username,
                    ProviderId = providerId,
                    LastTryTimeUTC = DateTime.UtcNow
                };
                await DbContext.LoginLogs.AddAsync(log);
            }
            else
            {
                // The count keeps growing past the limit and each failure restarts the window.
                // Time alone never lowers the count, so after a lock expires a single further
                // failure (count 6) locks the account again at once.
                loginLog.LastTryTimeUTC = DateTime.UtcNow;
                loginLog.ErrorCount++;
                DbContext.LoginLogs.Update(loginLog);
            }
            await DbContext.SaveChangesAsync();
            return true;
        }


        public async Task<bool> LogFailAsync(string username)
        {
            // Rows created here carry no ProviderId, and the lookup ignores provider.
            var loginLog = DbContext.LoginLogs.FirstOrDefault(l => l.Username.ToUpper() == username.ToUpper());
            if (loginLog == null)
            {
                var log = new LoginLogModel()
                {
                    ErrorCount = 1,
                    Username = username,
                    LastTryTimeUTC = DateTime.UtcNow
                };
                await DbContext.LoginLogs.AddAsync(log);
            }
            else
            {
                loginLog.LastTryTimeUTC = DateTime.UtcNow;
                loginLog.ErrorCount++;
                DbContext.LoginLogs.Update(loginLog);
            }
            await DbContext.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// A missing row is created with count 0, so later checks and failures find a row to
        /// update.
        /// </summary>
        public async Task<bool> LogSuccessAsync(string username, string providerId)
        {
            var loginLog = DbContext.LoginLogs.FirstOrDefault(IsModelMatch(username, providerId));
            if (loginLog == null)
            {
                var log = new LoginLogModel()
                {
                    ErrorCount = 0,
                    Username = username,
                    ProviderId = providerId,
                    LastTryTimeUTC = DateTime.UtcNow
                };
                await DbContext.LoginLogs.AddAsync(log);
            }
            else
            {
                loginLog.LastTryTimeUTC = DateTime.UtcNow;
                // Zeroing the count ends any lock immediately, whatever the window.
                loginLog.ErrorCount = 0;
                DbContext.LoginLogs.Update(loginLog);
            }
            await DbContext.SaveChangesAsync();

            return true;
        }

        public async Task<bool> LogSuccessAsync(string username)
        {
            var loginLog = DbContext.LoginLogs.FirstOrDefault(l => l.Username.ToUpper() == username.ToUpper());
            if (loginLog == null)
            {
                var log = new LoginLogModel()
                {
                    ErrorCount = 0,
                    Username = username,
                    LastTryTimeUTC = DateTime.UtcNow
                };
                await DbContext.LoginLogs.AddAsync(log);
            }
            else
            {
                loginLog.ErrorCount = 0;
                loginLog.LastTryTimeUTC = DateTime.UtcNow;
                DbContext.LoginLogs.Update(loginLog);
            }
            await DbContext.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// The count filter runs in the database, while the window check runs in memory after
        /// ToListAsync, with one shared "now" for every row.
        /// </summary>
        public async Task<IEnumerable<LockedUserModel>> GetLockedUsersAsync()
        {
            var now = DateTime.UtcNow;

            var lockedLogs = await DbContext.LoginLogs.AsNoTracking().Where(l => l.ErrorCount >= _errorCountLimit).ToListAsync();

            // The Select is deferred, so each enumeration of the result builds new LockedUserModel
            // objects.
            return lockedLogs.Where((l) => (now - l.LastTryTimeUTC) < _timeLimit).Select((l) => new LockedUserModel(l));
        }

        /// <summary>
        /// Only the count is reset; LastTryTimeUTC is kept. When no row matches, nothing is saved.
        /// </summary>
        public async Task UnlockUserByNameAsync(string username)
        {
            var loginLog = DbContext.LoginLogs.FirstOrDefault(l => l.Username.ToUpper() == username.ToUpper());
            if (null != loginLog)
            {
                loginLog.ErrorCount = 0;
                DbContext.LoginLogs.Update(loginLog);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task UnlockUserByIdAsync(string id)
        {
            // Looks the row up by its string primary key.
            var loginLog = await DbContext.LoginLogs.FindAsync(id);
            if (null != loginLog)
            {
                loginLog.ErrorCount = 0;
                DbContext.LoginLogs.Update(loginLog);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task UnlockUserAsync(string username, string providerId)
        {
            var loginLog = DbContext.LoginLogs.FirstOrDefault(IsModelMatch(username, providerId));
            if (null != loginLog)
            {
                loginLog.ErrorCount = 0;
                DbContext.LoginLogs.Update(loginLog);
                await DbContext.SaveChangesAsync();
            }
        }

        public async Task UnlockUsersByIdAsync(IEnumerable<string> ids)
        {
            // This query is deferred and runs again for Any, for the loop and for UpdateRange;
            // change tracking hands back the same tracked entities, so the zeroed counts are what
            // get saved.
            var loginLogs = DbContext.LoginLogs.Where(l => ids.Contains(l.Id));
            if (loginLogs.Any())
            {
                foreach (var loginLog in loginLogs)
                {
                    loginLog.ErrorCount = 0;
                }
                DbContext.LoginLogs.UpdateRange(loginLogs);
                await DbContext.SaveChangesAsync();
            }

        }

        public async Task UnlockUsersByNameAsync(IEnumerable<string> usernames)
        {
            // Returns without querying when the list is null or empty.
            if (usernames.IsNullOrEmpty())
            {
                return;
            }
            // Blank names are dropped and the rest upper-cased to match the upper-cased stored
            // names, so every row for those names is reset, whatever its provider.
            var upperUserNames = usernames.Where(u => !string.IsNullOrWhiteSpace(u)).Select(u => u.ToUpper());
            var loginLogs = DbContext.LoginLogs.Where(l => upperUserNames.Contains(l.Username.ToUpper()));
            if (loginLogs.Any())
            {
                foreach (var loginLog in loginLogs)
                {
                    loginLog.ErrorCount = 0;
                }
                DbContext.LoginLogs.UpdateRange(loginLogs);
                await DbContext.SaveChangesAsync();
            }
        }
    }
}
