using System.Collections.Concurrent;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// The newer storage-extension calls: existence checks, per-session context, work after
    /// ApplyChanges and fetching one revision.
    /// </summary>
    internal partial class StorageSession : IExtendedStorageSession09092022, IExtendedStorageSession11212022,
        IExtendedStorageSession01042023, IExtendedStorageSession02092023
    {
        private readonly ConcurrentDictionary<string, object> _contexts = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentQueue<Action> _afterApplyChanges = new ConcurrentQueue<Action>();

        // An existing record is an undeleted one that this session's query filters let through.
        public bool Exists<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            return _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted).Any(e => e.Id == id);
        }

        public async Task<bool> ExistsAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            return await _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted).AnyAsync(e => e.Id == id);
        }

        public void SetContext<T>(string key, T value)
        {
            _contexts[key] = value;
        }

        public bool TryGetContext<T>(string key, out T value)
        {
            if (_contexts.TryGetValue(key, out var o) && o is T t)
            {
                value = t;
                return true;
            }
            value = default;
            return false;
        }

        public bool TryRemoveContext<T>(string key, out T value)
        {
            if (TryGetContext(key, out value))
            {
                return _contexts.TryRemove(key, out _);
            }
            return false;
        }

        // Each registered action runs once, after the next successful ApplyChanges.
        public void RegisterForApplyChanges(Action afterApplyChanges)
        {
            _EnsureArgumentNotNull(afterApplyChanges, nameof(afterApplyChanges));
            _afterApplyChanges.Enqueue(afterApplyChanges);
        }

        private void _RunAfterApplyChanges()
        {
            while (_afterApplyChanges.TryDequeue(out var action))
            {
                action();
            }
        }

        // Null when the record is missing or unreadable, or has no such revision.
        public Revision<TEntity> Fetch<TEntity>(string id, int revision)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionValueIsValid(revision);
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            if (_FetchImpl<TEntity>(id) is null)
                return null;
            return _dbContext.Set<Revision<TEntity>>().AsNoTracking().FirstOrDefault(r => r.RefId == id && r.Version == revision);
        }

        public async Task<Revision<TEntity>> FetchAsync<TEntity>(string id, int revision)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionValueIsValid(revision);
            _EnsureRevisionIsEnabled<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            if (await _FetchImplAsync<TEntity>(id) is null)
                return null;
            return await _dbContext.Set<Revision<TEntity>>().AsNoTracking().FirstOrDefaultAsync(r => r.RefId == id && r.Version == revision);
        }
    }
}
