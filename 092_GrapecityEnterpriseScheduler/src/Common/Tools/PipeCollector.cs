/*
 * Tracks pipes passed to Collect in a concurrent map, with their collection time, identity and
 * caller stack trace. A timer started by the static constructor first runs one hour after the
 * class loads and then every minute. Each run drops entries older than an hour, first logging and
 * completing both ends of any whose private disposed flag is still false. That flag is read
 * through a compiled expression; if it cannot be built or read, every pipe counts as disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipelines;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Serilog;
namespace Grapecity.Enterprise.Scheduler.Common.Tools
{
    /// <summary>
    /// manager of pipes in StreamingHelper.DrainPipeAsync
    /// collect all pipes and dispose the timeout ones
    /// </summary>
    public static class PipeCollector
    {
        public static readonly TimeSpan DefaultExpirationPeriod = TimeSpan.FromHours(1);

        public static readonly TimeSpan DefaultDueTime = TimeSpan.FromHours(1);
        public static readonly TimeSpan ExpirationCheckTimerPeriod = TimeSpan.FromMinutes(1);

        private static Timer _timer;

        private class PipeInfo
        {
            public DateTime CollectTime { get; set; }
            /// <summary>
            /// Expiry is fixed when the pipe is collected: a pipe collected at 10:00 expires just
            /// after 11:00 and is handled on the next one-minute tick after that.
            /// </summary>
            public DateTime ExpiresAt => CollectTime + DefaultExpirationPeriod;
            public string Identity { get; set; }
            public string StackTrace { get; set; }
            public bool IsExpired => DateTime.Now > ExpiresAt;
        }

        /// <summary>
        /// Keyed by pipe reference; TryAdd keeps the first entry, so collecting the same pipe again
        /// does not refresh its time or identity.
        /// </summary>
        private static ConcurrentDictionary<Pipe, PipeInfo> _record = new();

        private static Func<Pipe, bool> _checkDisposed;

        static PipeCollector()
        {
            _timer = new Timer(CheckAndApplyExpiration, null, DefaultDueTime, ExpirationCheckTimerPeriod);
            BuildFunc();
        }

        private static void BuildFunc()
        {
            try
            {
                var param = Expression.Parameter(typeof(Pipe), "pipe");
                // If the field is not found, GetField returns null and Expression.Field throws;
                // the catch leaves _checkDisposed null.
                var field = typeof(Pipe).GetField("_disposed", BindingFlags.Instance | BindingFlags.NonPublic);
                var memberAccess = Expression.Field(param, field);
                _checkDisposed = Expression.Lambda<Func<Pipe, bool>>(memberAccess, param).Compile();
            }
            catch { }
        }

        private static bool CheckDisposed(Pipe pipe)
        {
            // Without the accessor, a pipe is treated as disposed, so Collect skips it and the
            // timer never completes it.
            if (_checkDisposed == null) return true;

            try
            {
                return _checkDisposed(pipe);
            }
            catch { return true; }
        }

        private static void CheckAndApplyExpiration(object state)
        {
            // ToList takes a snapshot, so entries can be removed from the map below while this
            // list is walked.
            var recordSnapshot = _record.Where(p => p.Value.IsExpired).ToList();
            var notDisposed = recordSnapshot.Where(p => !CheckDisposed(p.Key));
            foreach (var pair in notDisposed)
            {
                Log.Logger.Warning("Pipe {identity} has not been disposed after {timeout}, stack trace: {trace}", pair.Value.Identity, DefaultExpirationPeriod, pair.Value.StackTrace);
                DisposePipe(pair.Key);
            }

            // Every expired entry is removed, whether or not it had to be completed.
            foreach (var pair in recordSnapshot)
            {
                _record.TryRemove(pair.Key, out _);
            }
        }


        private static void DisposePipe(Pipe pipe)
        {
            // Failures are swallowed so that one bad pipe does not stop the timer callback from
            // handling the rest.
            try
            {
                pipe.Writer.Complete();
                pipe.Reader.Complete();
            }
            catch { }
        }

        private static string GetStackTrace()
        {
            try
            {
                // Skipping one frame drops GetStackTrace itself, so the trace starts at Collect.
                return new StackTrace(1).ToString();
            }
            catch { return null; }
        }

        /// <summary>
        /// collect pipe
        /// </summary>
        public static void Collect(Pipe pipe, string identity)
        {
            if (CheckDisposed(pipe)) return;
            _record.TryAdd(pipe,
                new PipeInfo()
                {
                    CollectTime = DateTime.Now,
                    Identity = identity,
                    StackTrace = GetStackTrace()
                });
        }
    }
}
