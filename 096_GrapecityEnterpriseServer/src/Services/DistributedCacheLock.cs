/*
 * Provides a named lock held as a key in a distributed cache: Acquire writes the key with a fresh
 * token and an absolute expiry, and disposing the returned object removes it again. A static
 * semaphore lets only one thread per process check and set a key at a time, shared by every
 * instance of this class.
 */
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Grapecity.Enterprise.Server.Services {
    public class DistributedCacheLock : IDistributedCacheLock {
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly IFennetixDistributedCacheService _cache;
        private readonly DistributedCacheLockOptions _options;
        private readonly ILogger<DistributedCacheLock> _logger;

        public DistributedCacheLock(IFennetixDistributedCacheService cache, ILogger<DistributedCacheLock> logger, IOptions<DistributedCacheLockOptions> options) {
            _cache = cache;
            _options = options.Value;
            _logger = logger;
        }

        public IDisposable Acquire(string name) {
            return Acquire(name, _options.DefaultTimeoutAfter);
        }

        /// <summary>
        /// Loops until the key is absent and can be written, retrying at once with no wait while
        /// another holder's key exists; a failed write is logged and retried too. The timeout
        /// becomes the key's absolute expiry, so a holder that never disposes blocks others for at
        /// most that long. With default options, name 'reports' uses key
        /// 'distributed_cache_entry_reports' lasting 30 seconds.
        /// </summary>
        public IDisposable Acquire(string name, TimeSpan timeoutAfter) {
            var key = _options.KeyPrefix + name;

            while (true) {
                try {
                    _semaphore.Wait();
                    if (!_cache.Exist(key)) {
                        try {
                            var token = Guid.NewGuid().ToString();
                            _cache.SetString(key, token, new Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions() {
                                AbsoluteExpirationRelativeToNow = timeoutAfter
                            });
                            return new InternalDistributedCacheLock(_cache, key, token);
                        }
                        catch (Exception ex) {
                            //如果添加缓存失败，则表示资源锁定失败，别的线程正在操作，则重试。
                            _logger.LogError("Failed to set DistributedCacheLock. Reason: {0}", ex.Message);
                            _logger.LogDebug("Reason (extended): {0}", ex);
                        }
                    }
                }
                finally {
                    _semaphore.Release();
                }
            }
        }

        internal class InternalDistributedCacheLock : IDisposable {
            private readonly Microsoft.Extensions.Caching.Distributed.IDistributedCache _cache;
            private readonly string _lockName;
            private readonly string _token;

            /// <summary>
            /// Without a token, Dispose removes the key whatever it holds.
            /// </summary>
            public InternalDistributedCacheLock(Microsoft.Extensions.Caching.Distributed.IDistributedCache cache, string name) {
                _cache = cache;
                _lockName = name;
            }

            public InternalDistributedCacheLock(Microsoft.Extensions.Caching.Distributed.IDistributedCache cache, string name, string token) : this(cache, name) {
                _token = token;
            }

            /// <summary>
            /// Removes the key only while it still holds the value this lock set, so an entry
            /// another caller took after expiry is left in place.
            /// </summary>
            public void Dispose() {
                if (_token != null && Microsoft.Extensions.Caching.Distributed.DistributedCacheExtensions.GetString(_cache, _lockName) != _token) {
                    return;
                }
                _cache.Remove(_lockName);
            }
        }
    }

    /// <summary>
    /// KeyPrefix is prepended to every lock name, and DefaultTimeoutAfter is used by the
    /// single-argument Acquire.
    /// </summary>
    public class DistributedCacheLockOptions {
        public string KeyPrefix { get; set; } = "distributed_cache_entry_";
        public TimeSpan DefaultTimeoutAfter { get; set; } = TimeSpan.FromSeconds(30);
    }
}
