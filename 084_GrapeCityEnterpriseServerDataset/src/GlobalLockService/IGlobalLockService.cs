/*
 * Declares a lock service keyed by a category plus an object hash, with an optional node id. Locks
 * can be taken with a single duration, or with a spin interval and an operation timeout. They are
 * released by category and hash, or by node id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.GlobalLockService
{
    public interface IGlobalLockService
    {
        /// <summary>
        /// This overload takes only a duration, with no spin interval or operation timeout.
        /// </summary>
        bool Lock(string category, string lockObjectHash, long? nodeId, TimeSpan duration);

        /// <summary>
        /// Takes separate limits: how long the lock may be held, the wait between attempts, and how
        /// long this call may keep trying.
        /// </summary>
        bool Lock(string category, string lockObjectHash, long? nodeId, TimeSpan maxDurationOfLock, TimeSpan spinInterval, TimeSpan currentOperationTimeout);

        Task<bool> LockAsync(
            string category,
            string lockObjectHash,
            long? nodeId,
            TimeSpan maxDurationOfLock,
            TimeSpan spinInterval,
            TimeSpan currentOperationTimeout,
            CancellationToken token = default);

        /// <summary>
        /// Returns bool, while the node-id overload returns nothing.
        /// </summary>
        bool Release(string category, string lockObjectHash);

        void Release(long nodeId);

        /// <summary>
        /// The ids returned here are the same long type that Release(long) accepts.
        /// </summary>
        IEnumerable<long> GetAllNodeIds();
    }
}
