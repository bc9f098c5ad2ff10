/*
 * Tracks every active render session in memory, keyed by session id, and manages the temporary
 * directory that holds their output files. Sessions are added by the two Start methods and
 * replaced atomically by UpdateSession. RemoveSessions deletes a session's file before removing it
 * from the map. At construction and then on a repeating timer, files in the directory whose last
 * access is older than the expiration period are deleted, whether or not a session still refers to
 * them. The timer also drops expired sessions from the map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using Grapecity.Enterprise.Reporting.Plugin.Controllers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
    public class RenderSessionManager : IRenderSessionManager
    {
        private readonly ILogger<ReportingPlugin> _logger;
        private readonly ConcurrentDictionary<string, RenderSession> _viewSessions = new ConcurrentDictionary<string, RenderSession>();
        private readonly DirectoryInfo _reportsStorePath;
        private readonly Timer _timer;
        private readonly int _temporaryExpirationPeriod;
        /// <summary>
        /// Both limits act as upper bounds: a configured value is used only when it is smaller than
        /// the default.
        /// </summary>
        private const int CleanupIntervalDefaultValue = 24 * 7; // hours
        private const int TemporaryExpirationPeriodDefaultValue = 24 * 3; // hours

        public RenderSessionManager(
            ILogger<ReportingPlugin> logger,
            IConfiguration configuration)
        {
            _logger = logger;
            // CreateDirectory returns the existing directory when it is already there, so restarts
            // reuse the same store.
            _reportsStorePath = Directory.CreateDirectory(configuration["SessionManager:Path"] ?? "rendering-temp");
            // Example: a configured value of "48" gives min(48, 168) = 48 hours, and "500" is
            // capped to 168. A value that is not an integer makes Convert.ToInt32 throw, and
            // construction fails.
            var cleanupInterval = !string.IsNullOrEmpty(configuration["SessionManager:CleanupInterval"])
                ? Math.Min(Convert.ToInt32(configuration["SessionManager:CleanupInterval"]), CleanupIntervalDefaultValue)
                : CleanupIntervalDefaultValue;
            _temporaryExpirationPeriod = !string.IsNullOrEmpty(configuration["SessionManager:TemporaryExpirationPeriod"])
                ? Math.Min(Convert.ToInt32(configuration["SessionManager:TemporaryExpirationPeriod"]), TemporaryExpirationPeriodDefaultValue)
                : TemporaryExpirationPeriodDefaultValue;
            // Running once here removes stale files left in the directory before any timer tick.
            Clean();

            // A configured interval of zero or less means no timer is created, so periodic cleanup
            // never runs and _timer stays null.
            if (cleanupInterval > 0)
            {
                _timer = new Timer(TimeSpan.FromHours(cleanupInterval).TotalMilliseconds);
                _timer.Elapsed += OnTimeElapsed;
                _timer.Start();
            }

            _logger.LogInformation("Service instantiated");
        }

        private void OnTimeElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is switched off while work runs so that a slow cleanup cannot overlap the
            // next tick. The finally block turns it back on even if cleanup throws.
            _timer.Enabled = false;
            try
            {
                // Expiry is measured from the file's last access time; a session whose file has
                // not been written yet is measured from its last request instead.
                RemoveSessions(view =>
                {
                    // Refresh is needed because FileInfo caches Exists and timestamps from when it
                    // was first read.
                    view.StoreFile.Refresh();
                    return view.StoreFile.Exists
                        ? view.StoreFile.LastAccessTime < DateTime.Now.AddHours(-_temporaryExpirationPeriod)
                        : view.LastRequest < DateTime.UtcNow.AddHours(-_temporaryExpirationPeriod);
                });
                Clean();
            }
            finally
            {
                _timer.Enabled = true;
            }
        }

        private void Clean()
        {
            // Every file in the directory is checked, including files no tracked session points
            // to.
            var removingFiles = _reportsStorePath.GetFiles();

            foreach (var f in removingFiles)
            {
                if (f.LastAccessTime < DateTime.Now.AddHours(-_temporaryExpirationPeriod))
                {
                    try
                    {
                        f.Delete();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError("Failed to remove temp file. Reason: {0}", ex.Message);
                        _logger.LogDebug("Reason (extended): {0}", ex);
                    }
                }
            }
        }

        public void EndDocumentSession(string id)
        {
            // This removes the document session together with every view session created for it,
            // since all of them share its DocumentId.
            RemoveSessions(view => view.DocumentId == id);
        }

        private void RemoveSessions(Predicate<RenderSession> predicate)
        {
            // The matches are copied to a list first so the map can be changed while looping over
            // them.
            var removedViewSessions = _viewSessions.Values.Where(v => predicate(v)).ToList();

            foreach (var session in removedViewSessions)
            {
                try
                {
                    // The file is deleted first. If that throws, TryRemove is skipped and the
                    // session stays in the map until a later attempt succeeds.
                    session.StoreFile.Delete();
                    _viewSessions.TryRemove(session.Id, out _);
                }
                catch (Exception ex)
                {
                    _logger.LogError("Failed to remove session. Reason: {0}", ex.Message);
                    _logger.LogDebug("Reason (extended): {0}", ex);
                }
            }
        }

        public RenderSession GetSession(string id)
        {
            if (!_viewSessions.TryGetValue(id, out var session))
            {
                return null;
            }

            return session;
        }

        public RenderSession StartDocumentSession(string reportId, int? previewPages = null, bool isCached = false)
        {
            var renderView = RenderSession.CreateDocumentSession(_reportsStorePath.FullName, reportId, previewPages, isCached);
            // Ids come from a new GUID or an incremented counter, so a clash would only arise if
            // an id were reused.
            if (!_viewSessions.TryAdd(renderView.Id, renderView))
            {
                throw new InvalidOperationException($"Render session '{renderView.Id}' already exists.");
            }
            _logger.LogInformation("Session started " + renderView.Id);
            return renderView;
        }

        public RenderSession StartViewSession(string documentId, string reportId, int? previewPages = null, bool isCached = false)
        {
            var renderView = RenderSession.CreateViewSession(_reportsStorePath.FullName, documentId, reportId, previewPages, isCached);
            if (!_viewSessions.TryAdd(renderView.Id, renderView))
            {
                throw new InvalidOperationException($"Render session '{renderView.Id}' already exists.");
            }
            _logger.LogInformation("View session started " + renderView.Id);
            return renderView;
        }

        public RenderSession UpdateSession(string id, int pageCount, RenderSessionStatus status, bool isCached = false)
        {
            return UpdateSession(id, session => session.UpdateStatus(status, pageCount, null, null, isCached));
        }

        public RenderSession UpdateSession(string id, int pageCount, string error, string stackTrace, RenderSessionStatus status)
        {
            return UpdateSession(id, session =>
                session.UpdateStatus(status, pageCount, error, stackTrace));
        }

        /// <summary>
        /// This is an optimistic update: it reads the current snapshot, builds a replacement, and
        /// commits only if the map still holds that same snapshot. If another thread replaced it in
        /// the meantime, the loop reads the newer snapshot and applies the update again. If the
        /// session was removed in between, it throws.
        /// </summary>
        private RenderSession UpdateSession(string id, Func<RenderSession, RenderSession> update)
        {
            RenderSession session, newSession;
            do
            {
                if (!_viewSessions.TryGetValue(id, out session))
                {
                    throw new KeyNotFoundException($"Render session with id='{id}' does not exists.");
                }
                newSession = update(session);
            } while (!_viewSessions.TryUpdate(id, newSession, session));
            return newSession;
        }

        public void AddFileInfo(string sessionId, ZipFileEntry fileInfo)
        {
            // This adds to the shared page dictionary in place rather than through UpdateSession.
            // A missing session is silently ignored.
            var session = GetSession(sessionId);
            session?.AddPageInfo(fileInfo);
        }
    }
}
