/*
 * Implements a Redis lock with StackExchange.Redis, where each key is claimed, extended and
 * released by a Lua script that compares the stored value with a per-attempt GUID, so only the
 * holder can extend or delete it. FromConfiguration turns the server's Redis config string into a
 * StackExchange connection string. Lock polls until the claim succeeds and returns a LockReleaser
 * whose Release, Refresh and Dispose call back into the owning instance. Claims expire after 60
 * seconds unless refreshed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NewLife;
using StackExchange.Redis;

namespace Grapecity.Enterprise.Server.Services {
    class DistributedLock {
        /// <summary>
        /// Sets the key to the token with a 60-second expiry only when it does not exist and
        /// returns 1, otherwise 0; Redis runs the script atomically, so the check and the set
        /// cannot interleave with other clients.
        /// </summary>
        private const string GetLock = @"
if redis.call(""get"", KEYS[1]) == false
then
    redis.call(""SETEX"", KEYS[1], 60, ARGV[1])
    return 1
else
    return 0
end
"; // get the lock

        /// <summary>
        /// This script and the release script act only while the key still holds the caller's
        /// token, so a lock that expired and was claimed by someone else is left untouched.
        /// </summary>
        private const string RefreshLock = @"
if redis.call(""get"", KEYS[1]) == ARGV[1]
then
    redis.call(""expire"", KEYS[1], 60)
    return 1
else
    return 0
end
"; //refresh the lock

        private const string ReleaseLock = @"
if redis.call(""get"", KEYS[1]) == ARGV[1]
then
    redis.call(""del"", KEYS[1])
    return 1
else
    return 0
end
"; // release the lock

        private readonly string _configString;
        private readonly int _databaseIndex;

        /// <summary>
        /// One multiplexer per connection string, created on first use; the entry is given a
        /// 10-minute lifetime and its removal callback disposes the multiplexer.
        /// </summary>
        private readonly ExpirationDictionary<string, ConnectionMultiplexer> _connectionMultiplexerMap =
            new ExpirationDictionary<string, ConnectionMultiplexer>();


        private DistributedLock(string configString, int databaseIndex) {
            _configString = configString;
            _databaseIndex = databaseIndex;
        }

        private IDatabase GetDatabase() {
            var connectionMultiplexer = _connectionMultiplexerMap.GetOrAdd(
                _configString, (config) => ConnectionMultiplexer.Connect(config), RemoveMultiplexer, TimeSpan.FromMinutes(10));
            return connectionMultiplexer.GetDatabase(_databaseIndex);
        }

        private void RemoveMultiplexer(string config, ConnectionMultiplexer connectionMultiplexer, ExpirationDictionaryRemovalReason reason) {
            connectionMultiplexer.TryDispose();
        }

        /// <summary>
        /// A new GUID is made for every attempt and cleared on failure, so lockNo is non-null only
        /// when this call owns the key.
        /// </summary>
        private bool TryLock(string key, out string lockNo) {
            var db = GetDatabase();
            var redisKeys = new RedisKey[] {CombineKey(key)};
            lockNo = Guid.NewGuid().ToString();
            int? result = (int?)db.ScriptEvaluate(GetLock, redisKeys, new RedisValue[] {lockNo});
            if (result != 1) {
                lockNo = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retries once a second until the claim succeeds; cancellation is checked before each wait
        /// and also ends the delay itself, throwing OperationCanceledException either way.
        /// </summary>
        public async Task<ILockReleaser> Lock(string key, CancellationToken token = default) {
            string lockNo;
            while (!TryLock(key, out lockNo)) {
                token.ThrowIfCancellationRequested();

                //重试间隔
                await Task.Delay(1000, token);
            }

            return new LockReleaser(key, lockNo, this);
        }

        private bool Release(string key, string lockNo) {
            var db = GetDatabase();
            var redisKeys = new RedisKey[] {CombineKey(key)};

            var result = (int?) db.ScriptEvaluate(ReleaseLock, redisKeys, new RedisValue[] {lockNo});
            return result == 1;
        }

        private bool RefreshKey(string key, string lockNo) {
            var db = GetDatabase();
            var redisKeys = new RedisKey[] {CombineKey(key)};
            var result = (int?) db.ScriptEvaluate(RefreshLock, redisKeys, new RedisValue[] {lockNo});
            return result == 1;
        }

        private static string CombineKey(string key) {
            return "Cyravex:DistributedLock:" + key;
        }

        public static readonly NullLockReleaser NullLockReleaser = new NullLockReleaser();

        public static DistributedLock FromConfiguration(Microsoft.Extensions.Configuration.IConfiguration configuration) {
            var redisConfigString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
            if (string.IsNullOrWhiteSpace(redisConfigString)) {
                throw new Exception("Invalid redis config string configuration.");
            }
            //convert redis config string to stack exchange config string
            //server=127.0.0.1,user=statedb,password=123456,db=0
            System.Collections.Generic.IDictionary<string, string> dict;
            if (redisConfigString.Contains(',') && !redisConfigString.Contains(';')) {
                dict = redisConfigString.SplitAsDictionary("=", ",", true);
            }
            else {
                dict = redisConfigString.SplitAsDictionary("=", ";", true);
            }
            var server = dict["Server"]?.Trim();
            var userName = dict["UserName"]?.Trim();
            var password = dict["Password"]?.Trim();
            var databaseIndex = dict["Db"].ToInt();
            var port = dict["Port"].ToInt();
            if (port > 0 && !server.Contains(":")) {
                server = $"{server}:{port}";
            }
            var configString = $"{server},user={userName},password={password}";
            return new DistributedLock(configString, databaseIndex);
        }
        /// <summary>
        /// Release runs the script at most once per instance; later Release or Dispose calls do
        /// nothing, and Refresh then returns false.
        /// </summary>
        class LockReleaser : ILockReleaser {
            private  bool _released = false;
            private readonly string _key;
            private readonly string _lockNo;
            private  DistributedLock _distributedLock;

            public LockReleaser(string key, string lockNo, DistributedLock distributedLock) {
                _key = key;
                _lockNo = lockNo;
                _distributedLock = distributedLock;
            }

            public void Release() {
                if (!_released) {
                    _released = true;
                    _distributedLock.Release(_key, _lockNo);
                }
            }

            /// <summary>
            /// Resets the expiry to 60 seconds; false means the key no longer holds this token, for
            /// example after it lapsed.
            /// </summary>
            public bool Refresh() {
                if (_released)
                    return false;
                return _distributedLock.RefreshKey(_key, _lockNo);
            }

            #region IDisposable Support

            private bool disposedValue = false;

            protected virtual void Dispose(bool disposing) {
                if (!disposedValue) {
                    if (disposing) {
                        Release();
                    }
                    disposedValue = true;

                }
            }

            public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion
        }
    }

    /// <summary>
    /// Does nothing on release or dispose, and Refresh always reports false.
    /// </summary>
    class NullLockReleaser : ILockReleaser {

        public void Dispose()
        {
        }

        public bool Refresh()
        {
            return false;
        }

        public void Release()
        {
        }
    }
}
