using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset.GlobalLockService
{
    /// <summary>
    /// Global locks kept in the storage database (GlobalLock collection), so that they hold across
    /// server nodes. A lock is taken by adding its row; the unique index makes a second holder's
    /// add fail. An expired lock is removed by the next one who asks for it.
    /// </summary>
    internal class GlobalLockServiceImpl : IGlobalLockService
    {
        private readonly IStorageSessionFactory _sessionFactory;

        public GlobalLockServiceImpl(IStorageSessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory;
        }

        public bool Lock(string category, string lockObjectHash, long? nodeId, TimeSpan duration)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var existing = session.Query<GlobalLock>()
                .Where(l => l.Value.Category == category && l.Value.LockObjectHash == lockObjectHash)
                .ToList();
            foreach (var held in existing)
            {
                if (held.Value.ExpiresAt > DateTime.UtcNow)
                {
                    return false;
                }
                session.Delete<GlobalLock>(held.Id);
            }

            try
            {
                session.Add(new GlobalLock
                {
                    Category = category,
                    LockObjectHash = lockObjectHash,
                    NodeId = nodeId,
                    ExpiresAt = DateTime.UtcNow.Add(duration)
                });
                session.ApplyChanges();
                return true;
            }
            catch (DatabaseAccessException)
            {
                // Another holder added the lock first.
                return false;
            }
        }

        public bool Lock(string category, string lockObjectHash, long? nodeId, TimeSpan maxDurationOfLock, TimeSpan spinInterval, TimeSpan currentOperationTimeout)
        {
            var deadline = DateTime.UtcNow.Add(currentOperationTimeout);
            while (true)
            {
                if (Lock(category, lockObjectHash, nodeId, maxDurationOfLock))
                {
                    return true;
                }
                if (DateTime.UtcNow.Add(spinInterval) > deadline)
                {
                    return false;
                }
                Thread.Sleep(spinInterval);
            }
        }

        public async Task<bool> LockAsync(string category, string lockObjectHash, long? nodeId, TimeSpan maxDurationOfLock, TimeSpan spinInterval,
            TimeSpan currentOperationTimeout, CancellationToken token = default)
        {
            var deadline = DateTime.UtcNow.Add(currentOperationTimeout);
            while (true)
            {
                token.ThrowIfCancellationRequested();
                if (Lock(category, lockObjectHash, nodeId, maxDurationOfLock))
                {
                    return true;
                }
                if (DateTime.UtcNow.Add(spinInterval) > deadline)
                {
                    return false;
                }
                await Task.Delay(spinInterval, token);
            }
        }

        public bool Release(string category, string lockObjectHash)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var ids = session.Query<GlobalLock>()
                .Where(l => l.Value.Category == category && l.Value.LockObjectHash == lockObjectHash)
                .Select(l => l.Id)
                .ToList();
            if (ids.Count == 0)
            {
                return false;
            }
            foreach (var id in ids)
            {
                session.Delete<GlobalLock>(id);
            }
            session.ApplyChanges();
            return true;
        }

        public void Release(long nodeId)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var ids = session.Query<GlobalLock>()
                .Where(l => l.Value.NodeId == nodeId)
                .Select(l => l.Id)
                .ToList();
            foreach (var id in ids)
            {
                session.Delete<GlobalLock>(id);
            }
            if (ids.Count > 0)
            {
                session.ApplyChanges();
            }
        }

        public IEnumerable<long> GetAllNodeIds()
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return session.Query<GlobalLock>()
                .Where(l => l.Value.NodeId != null)
                .Select(l => l.Value.NodeId.Value)
                .Distinct()
                .ToList();
        }
    }

    internal static class GlobalLockServiceCollectionExtensions
    {
        public static IServiceCollection AddGlobalLockService(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddSingleton<IGlobalLockService, GlobalLockServiceImpl>();
        }
    }
}
