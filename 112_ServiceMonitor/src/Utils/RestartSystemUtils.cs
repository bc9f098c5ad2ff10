/*
 * Keeps a single process-wide restart cancellation source. Each reset creates a new source that
 * cancels itself after ten seconds. It cancels the previously stored source if that source is
 * still live, then stores the new one, all under a lock so concurrent callers can't both keep
 * theirs. Only the stored reference is held here; disposal stays with the caller who received the
 * source.
 */
using System;
using System.Threading;

namespace ServiceMonitor.Utils
{
    /// <summary>
    /// 系统重启工具
    /// </summary>
    public static class RestartSystemUtils
    {
        private static readonly object _lock = new object();
        private static CancellationTokenSource _restartCancellationTokenSource;
        private static readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// 重置取消句柄，仅需调用一次即可。当重复调用时，上一个调用会被取消。
        /// 调用完成后，创建者负责为返回的单词实例调用Dispose方法。
        /// </summary>
        /// <returns></returns>
        public static CancellationTokenSource ResetRestartCancellationTokenSource()
        {
            // The source is created outside the lock, so its ten-second timer starts before any
            // waiting on the lock.
            var cts = new CancellationTokenSource(_defaultTimeout);
            lock (_lock)
            {
                if (_restartCancellationTokenSource != null && !_restartCancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // Exceptions from Cancel, such as ObjectDisposedException when the caller
                        // already disposed the old source, are swallowed so the new source is
                        // still stored.
                        _restartCancellationTokenSource.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                }

                _restartCancellationTokenSource = cts;
            }

            return cts;
        }




    }


}
