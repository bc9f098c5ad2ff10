/*
 * Reads, silently updates and permanently deletes stored entity envelopes for a storage session,
 * running checks before any row data is touched. Every public entry point first validates the
 * entity type, then the id where one is given, then collection-level permission for the operation.
 * Row-level ACL is then checked per envelope from its Id and CreatedBy. Fetch paths turn missing
 * or unreadable rows into null or drop them from lists, while update paths use the Ensure
 * variants, which raise instead. Key-based and small multi-id reads consult the optional envelope
 * cache when it supports the entity type; the other reads query undeleted envelopes directly.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;

#endregion

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession
        : IStorageSession
        , IDisposable
        , IExtendedStorageSession
        , IExtendedStorageSession10282021
        , IExtendedStorageSession11152021
        , IExtendedStorageSession01042022
        , IExtendedStorageSession01062022
        , ILowLevelStorage
    {
        #region Fetch

        #region ACL

        /// <summary>
        /// Async row guard: when the row check fails it throws NoEntityPermissionException carrying
        /// the operation and id. The check works only from the id and creator passed in, so callers
        /// hand over values taken from an envelope they have already loaded.
        /// </summary>
        private async Task _EnsureEntityRowAclAsync<TEntity>(string id, string createdBy, Operations operations)
        {
            if (!await _HasRowPermissionWithoutExistenceCheckingAsync<TEntity>(id, createdBy, operations))
                throw new NoEntityPermissionException<TEntity>(operations, id);
        }

        /// <summary>
        /// Sync envelope overload that forwards Id and CreatedBy to the id-based guard, so the
        /// envelope must be non-null or a NullReferenceException is raised before any check runs.
        /// </summary>
        private void _EnsureEntityRowAcl<TEntity>(Envelope<TEntity> envelope, Operations operations)
        {
            _EnsureEntityRowAcl<TEntity>(envelope.Id, envelope.CreatedBy, operations);
        }

        /// <summary>
        /// Non-throwing variant used by the fetch paths, so a row the caller may not read yields
        /// false here and null to the caller instead of an exception.
        /// </summary>
        private bool _CanPassEntityRowAcl<TEntity>(Envelope<TEntity> envelope, Operations operations)
        {
            return _HasRowPermissionWithoutExistenceChecking<TEntity>(envelope.Id, envelope.CreatedBy, operations);
        }

        /// <summary>
        /// Async twin of the boolean row check, awaited by _FetchImplAsync for each envelope it
        /// loads.
        /// </summary>
        private async Task<bool> _CanPassEntityRowAclAsync<TEntity>(Envelope<TEntity> envelope, Operations operations)
        {
            return await _HasRowPermissionWithoutExistenceCheckingAsync<TEntity>(envelope.Id, envelope.CreatedBy,
                operations);
        }

        /// <summary>
        /// Async envelope overload awaited by both SilentUpdateAsync overloads right after the
        /// tracked envelope is loaded.
        /// </summary>
        private async Task _EnsureEntityRowAclAsync<TEntity>(Envelope<TEntity> envelope, Operations operations)
        {
            await _EnsureEntityRowAclAsync<TEntity>(envelope.Id, envelope.CreatedBy, operations);
        }

        #endregion ACL

        /// <summary>
        /// Throws ArgumentException whose message is the parameter name when o is null; any
        /// non-null value, including an empty string, passes.
        /// </summary>
        private void _EnsureArgumentNotNull(object o, string paraName)
        {
            if (o is null)
                throw new ArgumentException(paraName);
        }

        /// <summary>
        /// Single-id fetch: type check, non-empty id, collection Read permission, then _FetchImpl,
        /// which returns null rather than throwing when the row is missing or its row ACL denies
        /// Read.
        /// </summary>
        public Envelope<TEntity> Fetch<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            return _FetchImpl<TEntity>(id);
        }

        public async Task<Envelope<TEntity>> FetchAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            return await _FetchImplAsync<TEntity>(id);
        }

        public IReadOnlyList<Envelope<TEntity>> Fetch<TEntity>(IEnumerable<string> idList)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            // A null list is treated like an empty one and gives an empty result, but only after
            // the permission check, so a caller without Read permission still gets the exception
            // first.
            if (idList == null) return new List<Envelope<TEntity>>();

            // Distinct removes repeated ids so each envelope comes back at most once; for example
            // ["a","a","b"] becomes ["a","b"] and at most two envelopes are returned.
            var idArray = idList.Distinct().ToArray();
            if (idArray.Length == 0) return new List<Envelope<TEntity>>();

            // The null-conditional with == true sends a null cache to the query branch. With a
            // cache that supports the type and at most MULTIPLE_FETCH_CACHE_THRESHOLD ids, each id
            // goes through _FetchImpl one by one; larger sets or unsupported types use a single
            // query.
            if (_envelopeCache?.SupportCache<TEntity>() == true &&
                idArray.Length <= MULTIPLE_FETCH_CACHE_THRESHOLD)
            {
                var resultList = new List<Envelope<TEntity>>();
                foreach (var id in idArray)
                {
                    // Ids that are missing or fail the row Read check come back as null and are
                    // skipped, so the result can be shorter than idArray.
                    var e = _FetchImpl<TEntity>(id);
                    if (e != null)
                    {
                        resultList.Add(e);
                    }
                }

                return resultList;
            }
            else
            {
                // One query over undeleted envelopes with the id set applied as a Contains filter;
                // the order of the returned list need not match the order of idArray.
                return _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(e => idArray.Contains(e.Id))
                    .ToList();
            }
        }

        /// <summary>
        /// Async twin of the multi-id fetch with the same order of checks and the same two
        /// branches, finishing the query branch with ToListAsync.
        /// </summary>
        public async Task<IReadOnlyList<Envelope<TEntity>>> FetchAsync<TEntity>(IEnumerable<string> idList)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            if (idList == null) return new List<Envelope<TEntity>>();

            var idArray = idList.Distinct().ToArray();
            if (idArray.Length == 0) return new List<Envelope<TEntity>>();

            if (_envelopeCache?.SupportCache<TEntity>() == true &&
                idArray.Length <= MULTIPLE_FETCH_CACHE_THRESHOLD)
            {
                var resultList = new List<Envelope<TEntity>>();
                foreach (var id in idArray)
                {
                    // Each lookup is awaited before the next starts, so the ids are fetched
                    // sequentially rather than in parallel.
                    var e = await _FetchImplAsync<TEntity>(id);
                    if (e != null)
                    {
                        resultList.Add(e);
                    }
                }

                return resultList;
            }
            else
            {
                return await _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(e => idArray.Contains(e.Id))
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Reads one envelope by a named key and its value. A null or empty key name returns null,
        /// but only after the Read permission check. When the cache supports this key, a cache hit
        /// is returned directly; a miss queries undeleted envelopes with a predicate built by the
        /// cache and stores the result.
        /// </summary>
        public Envelope<TEntity> ReadCacheOrFetch<TEntity>(string cacheKeyName, string keyValue)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            if (string.IsNullOrEmpty(cacheKeyName))
                return null;

            if (_envelopeCache?.SupportCache<TEntity>(cacheKeyName) == true)
            {
                if (_envelopeCache.TryGetEnvelope<TEntity>(cacheKeyName, keyValue, out var envelope))
                    return envelope;

                var predicate = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValue);
                var e = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(predicate).FirstOrDefault();
                // The query result, which is null when nothing matches, is passed to the cache
                // together with true before being returned.
                _envelopeCache.SetEnvelope<TEntity>(e, true);
                return e;
            }
            else
            {
                // Without cache support for this key, the predicate is still built by the cache,
                // but the result comes straight from the query and is not stored.
                var predicate = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValue);
                return _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(predicate).FirstOrDefault();
            }
        }

        /// <summary>
        /// Async twin of the single-value key read, using FirstOrDefaultAsync for both the miss
        /// path and the uncached path.
        /// </summary>
        public async Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(string cacheKeyName, string keyValue)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            if (string.IsNullOrEmpty(cacheKeyName))
                return null;

            if (_envelopeCache?.SupportCache<TEntity>(cacheKeyName) == true)
            {
                if (_envelopeCache.TryGetEnvelope<TEntity>(cacheKeyName, keyValue, out var envelope))
                    return envelope;

                var predicate = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValue);
                var e = await _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(predicate).FirstOrDefaultAsync();
                _envelopeCache.SetEnvelope<TEntity>(e, true);
                return e;
            }
            else
            {
                var predicate = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValue);
                return await _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted)
                    .Where(predicate).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Composite-key read: the cache supplies one predicate per key part, and a match must
        /// satisfy all of them.
        /// </summary>
        public Envelope<TEntity> ReadCacheOrFetch<TEntity>(string cacheKeyName, params string[] keyValues)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);
            if (string.IsNullOrEmpty(cacheKeyName))
                return null;

            if (_envelopeCache?.SupportCache<TEntity>(cacheKeyName) == true)
            {
                if (_envelopeCache.TryGetEnvelope<TEntity>(cacheKeyName, keyValues, out var envelope))
                    return envelope;

                var predicateList = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValues);
                var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
                // Chaining Where calls combines the predicates with AND; for two key values the
                // query becomes query.Where(p1).Where(p2), and FirstOrDefault returns the first
                // envelope meeting both.
                foreach (var predicate in predicateList) query = query.Where(predicate);

                var e = query.FirstOrDefault();
                _envelopeCache.SetEnvelope<TEntity>(e, true);
                return e;
            }
            else
            {
                var predicateList = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValues);
                var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
                foreach (var predicate in predicateList) query = query.Where(predicate);

                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Async twin of the composite-key read, with the same cache-hit, miss-and-store and
        /// uncached branches.
        /// </summary>
        public async Task<Envelope<TEntity>> ReadCacheOrFetchAsync<TEntity>(string cacheKeyName,
            params string[] keyValues)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);
            if (string.IsNullOrEmpty(cacheKeyName))
                return null;

            if (_envelopeCache?.SupportCache<TEntity>(cacheKeyName) == true)
            {
                if (_envelopeCache.TryGetEnvelope<TEntity>(cacheKeyName, keyValues, out var envelope))
                    return envelope;

                var predicateList = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValues);
                var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
                foreach (var predicate in predicateList) query = query.Where(predicate);

                var e = await query.FirstOrDefaultAsync();
                _envelopeCache.SetEnvelope<TEntity>(e, true);
                return e;
            }
            else
            {
                var predicateList = _envelopeCache.GetEnvelopeKeyValueExpression<TEntity>(cacheKeyName, keyValues);
                var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);
                foreach (var predicate in predicateList) query = query.Where(predicate);

                return await query.FirstOrDefaultAsync();
            }
        }

        // return null if not found or not have permission
        private Envelope<TEntity> _FetchImpl<TEntity>(string id)
        {
            // This lookup raises no exception for a missing row, and the check below turns both
            // missing and unreadable rows into null, so callers cannot tell the two cases apart.
            var e = _GetNoTrackingEnvelopeNoAclCheckingNoException<TEntity>(id, true);
            if (e is null || !_CanPassEntityRowAcl<TEntity>(e, Operations.Read))
                return null;
            return e;
        }

        // return null if not found or not have permission
        private async Task<Envelope<TEntity>> _FetchImplAsync<TEntity>(string id)
        {
            // Async twin of _FetchImpl with the same null-on-missing and null-on-denied result.
            var e = await _GetNoTrackingEnvelopeNoAclCheckingNoExceptionAsync<TEntity>(id, true);
            if (e is null || !await _CanPassEntityRowAclAsync<TEntity>(e, Operations.Read))
                return null;
            return e;
        }

        #endregion Fetch

        #region Update Main

        /// <summary>
        /// Id-based silent update. A null model means the value is unchanged and a null
        /// attachmentId means the attachment is unchanged; if both are null,
        /// UpdatingNothingException is thrown before any permission check runs.
        /// </summary>
        public Envelope<TEntity> SilentUpdate<TEntity>(string id, TEntity model,
            string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            var modelChanging = model != null;
            var attachmentChanging = attachmentId != null;
            if (!modelChanging && !attachmentChanging)
                throw new UpdatingNothingException<TEntity>(id);
            _EnsureCollectionPermission<TEntity>(Operations.Update);

            // An empty attachment id still counts as a change but is validated as null; for
            // example, attachmentId "" gives attachmentChanging true and calls Attachment_Valid
            // with null.
            if (attachmentChanging)
                Attachment_Valid<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            // The tracked envelope is loaded before the row check because that check needs its Id
            // and CreatedBy; collection Update permission has already been confirmed above.
            var e = _GetTrackedEnvelopeNoAclChecking<TEntity>(id, false);
            _EnsureEntityRowAcl(e, Operations.Update);
            // silentUpdate is fixed to true for every path chosen below.
            const bool silentUpdate = true;
            // Non-versioned types skip the policy entirely. For versioned types, AlwaysKeepVersion
            // keeps the version whatever increaseRevisionNo says; any other policy lets
            // increaseRevisionNo decide. For example, a different policy with increaseRevisionNo
            // false takes the keep-version path.
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy(e);
                switch (policy)
                {
                    case VersionUpdateOptions.AlwaysKeepVersion:
                        return _UpdateImpl_KeepVersion(model, e, updateComment, attachmentId,
                            modelChanging, attachmentChanging, silentUpdate);
                    default:
                        if (increaseRevisionNo)
                            return _UpdateImpl_IncreaseVersion(model, e, updateComment, attachmentId,
                                modelChanging, attachmentChanging, silentUpdate);
                        else
                            return _UpdateImpl_KeepVersion(model, e, updateComment, attachmentId,
                                modelChanging, attachmentChanging, silentUpdate);
                }
            }
            else
            {
                // The no-versioning path takes no update comment, so updateComment has no effect
                // for non-versioned types.
                return _UpdateImpl_NoVersioning(model, e, attachmentId, modelChanging, attachmentChanging,
                    silentUpdate);
            }
        }

        /// <summary>
        /// Envelope overload: the model is always treated as changing, so UpdatingNothingException
        /// is never raised here, and envelope.Id is used without the non-empty id check of the id
        /// overload. The envelope must be non-null.
        /// </summary>
        public Envelope<TEntity> SilentUpdate<TEntity>(Envelope<TEntity> envelope,
            string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            const bool modelChanging = true; // same entity, nothing changed is still treated as changing so will create new revision.
            var attachmentChanging = attachmentId != null;
            _EnsureCollectionPermission<TEntity>(Operations.Update);
            if (attachmentChanging)
                Attachment_Valid<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            // The stored row is reloaded as a tracked envelope by envelope.Id; only envelope.Value
            // is carried into the update, and the caller's other envelope fields are not passed
            // on.
            var trackedEnvelope = _GetTrackedEnvelopeNoAclChecking<TEntity>(envelope.Id, false);
            _EnsureEntityRowAcl(trackedEnvelope, Operations.Update);
            var model = envelope.Value;
            const bool silentUpdate = true;
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy(trackedEnvelope);
                switch (policy)
                {
                    case VersionUpdateOptions.AlwaysKeepVersion:
                        return _UpdateImpl_KeepVersion(model, trackedEnvelope, updateComment, attachmentId,
                            modelChanging, attachmentChanging, silentUpdate);
                    default:
                        if (increaseRevisionNo)
                            return _UpdateImpl_IncreaseVersion(model, trackedEnvelope, updateComment, attachmentId,
                                modelChanging, attachmentChanging, silentUpdate);
                        else
                            return _UpdateImpl_KeepVersion(model, trackedEnvelope, updateComment, attachmentId,
                                modelChanging, attachmentChanging, silentUpdate);
                }
            }
            else
            {
                return _UpdateImpl_NoVersioning(model, trackedEnvelope, attachmentId, modelChanging, attachmentChanging,
                    silentUpdate);
            }
        }

        /// <summary>
        /// Async twin of the envelope overload, awaiting the attachment check, the tracked load and
        /// the row ACL in the same order.
        /// </summary>
        public async Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(Envelope<TEntity> envelope,
            string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            const bool modelChanging = true; // same entity, nothing changed is still treated as changing so will create new revision.
            var attachmentChanging = attachmentId != null;
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);
            if (attachmentChanging)
                await Attachment_ValidAsync<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            var trackedEnvelope = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(envelope.Id, false);
            await _EnsureEntityRowAclAsync(trackedEnvelope, Operations.Update);
            var model = envelope.Value;
            const bool silentUpdate = true;
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy(trackedEnvelope);
                switch (policy)
                {
                    case VersionUpdateOptions.AlwaysKeepVersion:
                        return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment, attachmentId,
                            modelChanging, attachmentChanging, silentUpdate);
                    default:
                        if (increaseRevisionNo)
                            return await _UpdateImpl_IncreaseVersionAsync(model, trackedEnvelope, updateComment,
                                attachmentId, modelChanging, attachmentChanging, silentUpdate);
                        else
                            return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment,
                                attachmentId, modelChanging, attachmentChanging, silentUpdate);
                }
            }
            else
            {
                return await _UpdateImpl_NoVersioningAsync(model, trackedEnvelope, attachmentId, modelChanging,
                    attachmentChanging, silentUpdate);
            }
        }

        /// <summary>
        /// Async twin of the id overload, with the same nothing-to-update rule applied before the
        /// permission check.
        /// </summary>
        public async Task<Envelope<TEntity>> SilentUpdateAsync<TEntity>(string id, TEntity model,
            string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            var modelChanging = model != null;
            var attachmentChanging = attachmentId != null;
            if (!modelChanging && !attachmentChanging)
                throw new UpdatingNothingException<TEntity>(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);
            if (attachmentChanging)
                await Attachment_ValidAsync<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            var trackedEnvelope = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id, false);
            await _EnsureEntityRowAclAsync(trackedEnvelope, Operations.Update);
            const bool silentUpdate = true;
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy(trackedEnvelope);
                switch (policy)
                {
                    case VersionUpdateOptions.AlwaysKeepVersion:
                        return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment, attachmentId,
                            modelChanging, attachmentChanging, silentUpdate);
                    default:
                        if (increaseRevisionNo)
                            return await _UpdateImpl_IncreaseVersionAsync(model, trackedEnvelope, updateComment,
                                attachmentId, modelChanging, attachmentChanging, silentUpdate);
                        else
                            return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment,
                                attachmentId, modelChanging, attachmentChanging, silentUpdate);
                }
            }
            else
            {
                return await _UpdateImpl_NoVersioningAsync(model, trackedEnvelope, attachmentId, modelChanging,
                    attachmentChanging, silentUpdate);
            }
        }

        #endregion Update Main

        #region Delete/Undelete

        /// <summary>
        /// Hard delete by id requires collection Delete permission; the row lookup and removal
        /// happen in _HardDelete.
        /// </summary>
        public Envelope<TEntity> HardDelete<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureCollectionPermission<TEntity>(Operations.Delete);
            return _HardDelete<TEntity>(id);
        }

        public async Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Delete);
            return await _HardDeleteAsync<TEntity>(id);
        }

        /// <summary>
        /// Only envelope.Id is used, so this goes through exactly the same checks as the id
        /// overload, and the envelope must be non-null.
        /// </summary>
        public Envelope<TEntity> HardDelete<TEntity>(Envelope<TEntity> envelope)
        {
            return HardDelete<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Async envelope overload that forwards envelope.Id to HardDeleteAsync and returns its
        /// result.
        /// </summary>
        public async Task<Envelope<TEntity>> HardDeleteAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await HardDeleteAsync<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Listing soft-deleted rows requires Delete permission rather than Read, and the returned
        /// IQueryable lets callers compose further filters on it.
        /// </summary>
        public IQueryable<Envelope<TEntity>> QuerySoftDeleted<TEntity>()
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Delete);
            return _QueryEnvelopes<TEntity>(QueryTarget.SoftDeleted);
        }
        #endregion Delete/Undelete
    }
}
