/*
 * Tracks upload sessions as records in a storage session and removes stale ones in the background.
 * Creating a session adds an empty UploadSessionInfo record, fetching one refreshes its LastUpdate
 * stamp, and deleting one only sets its Deleted flag. A background loop started by the constructor
 * scans every 20 minutes. It physically deletes each session record that is flagged deleted or
 * untouched for two hours, together with its UploadSessionFileInfo records. Callers must keep
 * touching a session through GetSessionAsync to stop it being swept away during an upload.
 */
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class UploadService
    {
        #region Constructor

        /// <summary>
        /// Constructing the service starts the cleanup loop at once, so each instance runs its own
        /// loop.
        /// </summary>
        public UploadService(
            IConfiguration configuration,
            IStorageSessionFactory storageSessionFactory,
            ILoggerFactory loggerFactory)
        {
            _configuration = configuration;
            _logger = loggerFactory.CreateLogger<UploadService>();

            _expiredSessionsCleanupTask = StartCleanupExpiredSessions(storageSessionFactory);
        }

        #endregion

        #region Cleanup Expired Sessions

        /// <summary>
        /// The time interval of scanning expired upload sessions.
        /// </summary>
        private readonly TimeSpan SessionScanPeriod = TimeSpan.FromMinutes(20);

        /// <summary>
        /// The expiration period of an upload session.
        /// </summary>
        private readonly TimeSpan SessionExpirationPeriod = TimeSpan.FromHours(2);

        /// <summary>
        /// Clean up all expired sessions periodicaly.
        /// </summary>
        private Task StartCleanupExpiredSessions(IStorageSessionFactory storageSessionFactory)
        {
            return Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                    // Each scan opens a new storage session as the local admin and disposes it
                    // afterwards, so no storage state carries over between scans.
                    using (var storageSession = storageSessionFactory.OpenSession(Users.LocalAdmin))
                    {
                        // Example: a scan at 12:00 UTC gives an expireTime of 10:00. A session
                        // last updated at 09:59 is removed, and one updated at 10:01 survives
                        // until a later scan.
                        DateTime expireTime = DateTime.UtcNow - SessionExpirationPeriod;
                        // Records whose Value is null match neither test and are never cleaned up
                        // here.
                        var expiredSessions = storageSession.Query<UploadSessionInfo>().Where(e => e.Value != null && (e.Value.Deleted || e.Value.LastUpdate < expireTime)).ToList();

                        foreach (var session in expiredSessions)
                        {
                            // The session's file records are queued for deletion before the
                            // session record itself. A failed file deletion is logged and the
                            // remaining files continue.
                            var affectedFiles = storageSession.Query<UploadSessionFileInfo>().Where(e => e.Value != null && e.Value.SessionId == session.Id).ToList();
                            foreach (var item in affectedFiles)
                            {
                                try
                                {
                                    await storageSession.DeleteAsync(item);
                                }
                                catch (Exception ex)
                                {
                                    Serilog.Log.Logger?.Error(ex, $"Delete upload session file '{item.Id}' failed.");
                                }
                            }

                            try
                            {
                                await storageSession.DeleteAsync(session);
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Logger?.Error(ex, $"Delete update session '{session.Id}' failed.");
                            }

                            await Task.Delay(10);
                        }

                        if (expiredSessions.Any())
                        {
                            try
                            {
                                // All queued deletions are committed once per scan. If the commit
                                // throws, the records remain and the next scan finds them again.
                                await storageSession.ApplyChangesAsync();
                                Serilog.Log.Logger?.Information($"Clean up expired upload sessions finished, affected row count is {expiredSessions.Count}.");
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Logger?.Error(ex, $"Clean up expired upload sessions failed.");
                            }
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the scan, including opening the session or querying, is
                        // logged so that the loop survives and tries again after the next wait.
                        Serilog.Log.Logger?.Error(ex, $"Scan expired upload sessions failed.");
                    }

                    // The wait follows the scan, so the first scan runs immediately on
                    // construction.
                    await Task.Delay(SessionScanPeriod);
                }
            });
        }

        #endregion

        #region Create/Get/Delete Session

        /// <summary>
        /// Create new upload session.
        /// </summary>
        public async Task<UploadSession> CreateUploadSessionAsync(GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession,
            ILicenseService licenseService, ILicensedPlugins plugins, System.Security.Claims.ClaimsPrincipal user)
        {
            var info = new UploadSessionInfo();

            try
            {
                // The record is committed before the UploadSession is returned, so its id is
                // already stored when the caller uses it.
                var session = await storageSession.AddAsync(info);

                await storageSession.ApplyChangesAsync();

                return new UploadSession(session.Id, _configuration, storageSession, licenseService, plugins, user, _logger);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Create upload session failed.");
            }

            // Null is returned when adding or committing throws, and the error is only logged.
            return null;
        }

        /// <summary>
        /// Get and update the last modified time of the specified upload session.
        /// </summary>
        public async Task<UploadSession> GetSessionAsync(string sessionId, GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession,
            ILicenseService licenseService, ILicensedPlugins plugins, System.Security.Claims.ClaimsPrincipal user)
        {
            // Blank ids, missing or soft-deleted sessions, and storage failures all yield null.
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return null;
            }

            try
            {
                var session = await storageSession.GetAsync<UploadSessionInfo>(sessionId);
                if (session?.Value != null && !session.Value.Deleted)
                {
                    // Refreshing LastUpdate and committing it restarts the two-hour expiration
                    // window, which keeps an active session out of the cleanup.
                    session.Value.LastUpdate = DateTime.UtcNow;
                    await storageSession.UpdateAsync(session);

                    await storageSession.ApplyChangesAsync();

                    return new UploadSession(sessionId, _configuration, storageSession, licenseService, plugins, user, _logger);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Get session '{sessionId}' failed.");
            }

            return null;
        }

        /// <summary>
        /// Soft-deletes the session; the background cleanup removes the record and its file records
        /// on its next scan. Storage errors are not caught here and reach the caller, while a blank
        /// or unknown id is ignored.
        /// </summary>
        public async Task DeleteUploadSessionAsync(string sessionId, GrapeCity.Enterprise.Storage.Facade.IStorageSession storageSession)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            var session = await storageSession.GetAsync<UploadSessionInfo>(sessionId);
            if (session?.Value != null)
            {
                session.Value.Deleted = true;
                await storageSession.UpdateAsync(session);

                await storageSession.ApplyChangesAsync();
            }
        }

        #endregion

        #region Fields

        private readonly IConfiguration _configuration;
        private readonly ILogger<UploadService> _logger;
        private readonly Task _expiredSessionsCleanupTask;

        #endregion
    }
}
