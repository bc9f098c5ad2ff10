// Stand-in for the MonetDB cluster server node: the exclusive locks it hands out, kept in memory
// per key with an optional expiry.
using System;
using System.Collections.Generic;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal class ExclusiveLocks
    {
        private class Entry
        {
            public string LockNo;
            public TimeSpan? ExpireTime;
            public DateTime? ExpireAt;
        }

        private readonly Dictionary<string, Entry> _locks = new Dictionary<string, Entry>();

        private static bool Expired(Entry entry) => entry.ExpireAt.HasValue && entry.ExpireAt.Value <= DateTime.UtcNow;

        /// <summary>
        /// Takes the key when it is free or its holder expired; the same lock number taking it again
        /// counts as taken.
        /// </summary>
        public bool TryTake(string key, string lockNo, TimeSpan? expireTime)
        {
            lock (_locks)
            {
                if (_locks.TryGetValue(key, out var entry) && !Expired(entry) && entry.LockNo != lockNo)
                {
                    return false;
                }
                _locks[key] = new Entry
                {
                    LockNo = lockNo,
                    ExpireTime = expireTime,
                    ExpireAt = expireTime.HasValue ? DateTime.UtcNow + expireTime.Value : null
                };
                return true;
            }
        }

        public bool Release(string key, string lockNo)
        {
            lock (_locks)
            {
                if (_locks.TryGetValue(key, out var entry) && entry.LockNo == lockNo)
                {
                    _locks.Remove(key);
                    return !Expired(entry);
                }
                return false;
            }
        }

        /// <summary>
        /// Active when the key is held and not expired, by the given lock number if one is given.
        /// </summary>
        public bool Check(string key, string lockNo, bool refreshExpireTime)
        {
            lock (_locks)
            {
                if (!_locks.TryGetValue(key, out var entry) || Expired(entry))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(lockNo) && entry.LockNo != lockNo)
                {
                    return false;
                }
                if (refreshExpireTime && entry.ExpireTime.HasValue)
                {
                    entry.ExpireAt = DateTime.UtcNow + entry.ExpireTime.Value;
                }
                return true;
            }
        }
    }
}
