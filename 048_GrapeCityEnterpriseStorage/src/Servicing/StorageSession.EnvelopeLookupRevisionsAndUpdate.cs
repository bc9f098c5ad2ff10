/*
 * Looks up envelopes by id in tracked and untracked forms, each in sync and async variants, and
 * adds revision reads and the update entry points to a partial storage session. Every lookup
 * narrows a query to the id. It drops soft-deleted rows unless asked not to, then passes the query
 * through _ApplyFilter before taking the first match. The public methods run type, id, collection
 * permission and row ACL checks in that order before they read or change data. The lookups supply
 * the creator or the tracked envelope that the row ACL check needs. Update sends each call to one
 * of three implementations according to versioning, the version policy and the caller's flag.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    partial class StorageSession :
        IStorageSession, IExtendedStorageSession, IExtendedStorageSession10282021, 
        IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022,
        ILowLevelStorage
    {
        /// <param name="searchSoftDeleted">Determine whether to include soft deleted data.</param>
        Envelope<TEntity> _GetTrackedEnvelopeNoAclChecking<TEntity>(string id, bool searchSoftDeleted = false)
        {
            // Soft-deleted rows are excluded unless searchSoftDeleted is true; either way the
            // id-narrowed query is what _ApplyFilter receives.
            var query = searchSoftDeleted
                    ? _dbContext.Set<Envelope<TEntity>>().Where(e => e.Id == id)
                    : _dbContext.Set<Envelope<TEntity>>().Where(e => e.Id == id).Pipe(_SkipSoftDeleted);
            query = _ApplyFilter<TEntity>(query);
            // Without AsNoTracking the returned envelope is tracked by the DbContext, so later
            // changes to it are visible to change tracking.
            var entity = query.FirstOrDefault();

            // A missing row, a soft-deleted row when not searched for, and a row removed by the
            // filter all end in the same not-found exception.
            if (entity == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return entity;
        }

        async Task<Envelope<TEntity>> _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(string id, bool searchSoftDeleted = false)
        {
            // Same query shape as the synchronous lookup; keep the two in step when changing
            // either.
            var query = searchSoftDeleted
                    ? _dbContext.Set<Envelope<TEntity>>().Where(e => e.Id == id)
                    : _dbContext.Set<Envelope<TEntity>>().Where(e => e.Id == id).Pipe(_SkipSoftDeleted);
            query = _ApplyFilter<TEntity>(query);
            var entity = await query.FirstOrDefaultAsync();

            if (entity == null)
            {
                throw new EntityNotFoundException<TEntity>(id);
            }
            return entity;
        }

        Envelope<TEntity> _GetNoTrackingEnvelopeNoAclCheckingNoException<TEntity>(string id, bool shouldCloneCachedEntity = false)
        {
            // The null-conditional makes a missing cache behave like an unsupported type, so such
            // calls take the database branch below.
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                // shouldCloneCachedEntity is only passed on a cache read; after a miss, the
                // envelope loaded here is both stored in the cache and returned.
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var env, shouldCloneCachedEntity))
                {
                    // On a miss the row is loaded untracked and without soft-deleted rows, but
                    // before _ApplyFilter, so the cache holds the unfiltered envelope and
                    // filtering is redone on every call.
                    env = _dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id).Pipe(_SkipSoftDeleted).FirstOrDefault();
                    // A missing row is not cached, so the next call for this id queries the
                    // database again.
                    if (env == null) return null;

                    _envelopeCache.SetEnvelope<TEntity>(env);
                }
                // Wrapping the single envelope in an in-memory IQueryable lets the same filter
                // expression run against it; if the filter leaves nothing, null is returned even
                // though the envelope sits in the cache.
                var query = new[] { env }.AsQueryable();
                query = _ApplyFilter<TEntity>(query);
                var filteredEnv = query.Any() ? env : null;

                return filteredEnv;
            }
            else
            {
                // Without a cache, the filter becomes part of the database query and a miss simply
                // yields null.
                var query = _dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id).Pipe(_SkipSoftDeleted);
                query = _ApplyFilter<TEntity>(query);
                return query.FirstOrDefault();
            }
        }

        async Task<Envelope<TEntity>> _GetNoTrackingEnvelopeNoAclCheckingNoExceptionAsync<TEntity>(string id, bool shouldCloneCachedEntity = false)
        {
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var env, shouldCloneCachedEntity))
                {
                    // Async twin of the cache-miss load: untracked, soft-deleted rows skipped,
                    // filter applied afterwards in memory.
                    env = await _dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id).Pipe(_SkipSoftDeleted).FirstOrDefaultAsync();
                    if (env == null) return null;

                    _envelopeCache.SetEnvelope<TEntity>(env);
                }
                var query = new[] { env }.AsQueryable();
                query = _ApplyFilter<TEntity>(query);
                var filteredEnv = query.Any() ? env : null;

                return filteredEnv;
            }
            else
            {
                var query = _dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id).Pipe(_SkipSoftDeleted);
                query = _ApplyFilter<TEntity>(query);
                return await query.FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Comparing with != true means a nullable flag holding null counts as not deleted,
        /// alongside false.
        /// </summary>
        static IQueryable<Envelope<TEntity>> _SkipSoftDeleted<TEntity>( IQueryable<Envelope<TEntity>> query)
        {
            return query.Where<Envelope<TEntity>>(e => e.IsSoftDeleted != true);
        }

        /// <summary>
        /// Only rows whose flag is exactly true; together with _SkipSoftDeleted, each row falls
        /// into exactly one of the two queries.
        /// </summary>
        static IQueryable<Envelope<TEntity>> _OnlySoftDeleted<TEntity>(IQueryable<Envelope<TEntity>> query)
        {
            return query.Where<Envelope<TEntity>>(e => e.IsSoftDeleted == true);
        }

        /// <summary>
        /// Untracked base query for bulk reads: any target other than SoftDeleted skips
        /// soft-deleted rows, and the session filter is applied last in both cases.
        /// </summary>
        private IQueryable<Envelope<TEntity>> _QueryEnvelopes<TEntity>(QueryTarget target)
        {
            var query = _dbContext.Set<Envelope<TEntity>>().AsNoTracking();
            query = target == QueryTarget.SoftDeleted ? _OnlySoftDeleted(query) : _SkipSoftDeleted(query);
            return _ApplyFilter(query);
        }

        private enum QueryTarget
        {
            UnDeleted,
            SoftDeleted,
        }

        #region Basic Service

        #region Get Envelopes

        #region Get Revisions

        /// <summary>
        /// Returns the revisions of one envelope in ascending Version order, or an empty list when
        /// it has none; revision support and read permissions are checked first.
        /// </summary>
        public IList<Revision<TEntity>> GetRevisions<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            // The creator is fetched separately without tracking and handed, together with the id,
            // to the row ACL check.
            string createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);
            _EnsureEntityRowAcl<TEntity>(id, createdBy, Operations.Read);

            // Revisions are read directly by RefId, with neither the soft-delete step nor
            // _ApplyFilter applied to this query.
            return _dbContext.Set<Revision<TEntity>>().AsNoTracking()
                .Where(r => r.RefId == id)
                .OrderBy(r => r.Version)
                .ToList();
        }

        public async Task<IList<Revision<TEntity>>> GetRevisionsAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionIsEnabled<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);

            string createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
            await _EnsureEntityRowAclAsync<TEntity>(id, createdBy, Operations.Read);

            return await _dbContext.Set<Revision<TEntity>>().AsNoTracking()
                .Where(r => r.RefId == id)
                .OrderBy(r => r.Version)
                .ToListAsync();
        }

        /// <summary>
        /// Only envelope.Id is used, so a null envelope fails on the property access before any
        /// check runs.
        /// </summary>
        public IList<Revision<TEntity>> GetRevisions<TEntity>(Envelope<TEntity> envelope)
        {
            return GetRevisions<TEntity>(envelope.Id);
        }

        public async Task<IList<Revision<TEntity>>> GetRevisionsAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await GetRevisionsAsync<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Maps each non-soft-deleted envelope id that passes the session filter and the optional
        /// filter to its revisions; a null filter keeps every such envelope.
        /// </summary>
        public ILookup<string, Revision<TEntity>> GetRevisionsTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureCollectionPermission<TEntity>(Operations.Read);

            var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);

            if (filter != null)
                query = query.Where(filter);

            var envelopesQuery = query;
            var revisionsQuery = _dbContext.Set<Revision<TEntity>>().AsNoTracking();

            // An inner join on Id = RefId, so envelopes without revisions are absent, and indexing
            // the lookup with their id yields an empty sequence.
            var revs = envelopesQuery.Join(
                         revisionsQuery,
                         env => env.Id,
                         rev => rev.RefId,
                         (env, rev) => new { env, rev })
                     .OrderBy(x => x.rev.Version);

            // The ordering runs in the database before materialization, and ToLookup keeps source
            // order within each group; revisions 3, 1, 2 of id a therefore come out as a: 1, 2, 3.
            var result = revs
                 .Select(x => new
                 {
                     Id = x.env.Id,
                     rev = x.rev
                 })
                 .ToArray()
                 .ToLookup(t => t.Id, t => t.rev);

            return result;
        }

        public async Task<ILookup<string, Revision<TEntity>>> GetRevisionsTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureRevisionIsEnabled<TEntity>();
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Read);

            var query = _QueryEnvelopes<TEntity>(QueryTarget.UnDeleted);

            if (filter != null)
                query = query.Where(filter);

            var envelopesQuery = query;
            var revisionsQuery = _dbContext.Set<Revision<TEntity>>().AsNoTracking();

            var revs = envelopesQuery.Join(
                         revisionsQuery,
                         env => env.Id,
                         rev => rev.RefId,
                         (env, rev) => new { env, rev })
                     .OrderBy(x => x.rev.Version);

            // The array is materialized asynchronously and the continuation groups it by envelope
            // id in memory.
            var result = await revs
                 .Select(x => new
                 {
                     Id = x.env.Id,
                     rev = x.rev
                 })
                 .ToArrayAsync()
                 .ContinueWith(t => t.Result.ToLookup(t => t.Id, t => t.rev));

            return result;
        }
        #endregion

        /// <summary>
        /// At least one of model or attachmentId must be non-null; an empty attachmentId asks for
        /// the attachment to be removed.
        /// </summary>
        public Envelope<TEntity> Update<TEntity>(
            string id,
            TEntity model,
            string attachmentId = null,
            string updateComment = null,
            bool increaseRevisionNo = true
            )
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);

            // Null means "leave unchanged" for both inputs, e.g. model null with attachmentId "x"
            // changes only the attachment.
            var modelChanging = model != null;
            var attachmentChanging = attachmentId != null;
            if (!modelChanging && !attachmentChanging)
            {
                throw new UpdatingNothingException<TEntity>(id);
            }

            _EnsureCollectionPermission<TEntity>(Operations.Update);

            if (attachmentChanging)
            {
                // An empty string is validated as null; the implementation methods still receive
                // the original empty attachmentId together with attachmentChanging set to true.
                Attachment_Valid<TEntity>(
                    attachmentId == string.Empty
                        ? null// put null will delete the attachment
                        : attachmentId);
            }

            // The envelope is loaded tracked and without soft-deleted rows, so updating a
            // soft-deleted or filtered-out id throws not-found before the row ACL check.
            var trackedEnvelope = _GetTrackedEnvelopeNoAclChecking<TEntity>(id);

            _EnsureEntityRowAcl<TEntity>(trackedEnvelope, Operations.Update);

            // A policy of AlwaysKeepVersion overrides increaseRevisionNo; otherwise the flag
            // chooses, e.g. any other policy with increaseRevisionNo false keeps the version.
            // Non-versioned types ignore both updateComment and the flag.
            if (_dataModelProvider.IsVersioned<TEntity>()) //versioned
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy<TEntity>(trackedEnvelope);
                if (policy == VersionUpdateOptions.AlwaysKeepVersion)
                    return _UpdateImpl_KeepVersion<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);

                if (increaseRevisionNo)
                    return _UpdateImpl_IncreaseVersion<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);

                return _UpdateImpl_KeepVersion<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
            }
            else //no-versioning
            {
                return _UpdateImpl_NoVersioning<TEntity>(model, trackedEnvelope, attachmentId, modelChanging, attachmentChanging);
            }
        }

        /// <summary>
        /// Asynchronous twin of Update with the same argument rules, check order and branch choice.
        /// </summary>
        public async Task<Envelope<TEntity>> UpdateAsync<TEntity>(
            string id,
            TEntity model,
            string attachmentId = null,
            string updateComment = null,
            bool increaseRevisionNo = true
            )
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);

            var modelChanging = model != null;
            var attachmentChanging = attachmentId != null;
            if (!modelChanging && !attachmentChanging)
            {
                throw new UpdatingNothingException<TEntity>(id);
            }

            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);

            if (attachmentChanging)
            {
                await Attachment_ValidAsync<TEntity>(
                    attachmentId == string.Empty
                        ? null// put null will delete the attachment
                        : attachmentId);
            }

            var trackedEnvelope = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id);

            await _EnsureEntityRowAclAsync<TEntity>(trackedEnvelope, Operations.Update);

            if (_dataModelProvider.IsVersioned<TEntity>()) //versioned
            {
                var policy = _versionUpdatePolicy.GetVersionUpdatePolicy<TEntity>(trackedEnvelope);
                if (policy == VersionUpdateOptions.AlwaysKeepVersion)
                    return await _UpdateImpl_KeepVersionAsync<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);

                if (increaseRevisionNo)
                    return await _UpdateImpl_IncreaseVersionAsync<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);

                return await _UpdateImpl_KeepVersionAsync<TEntity>(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
            }
            else //no-versioning
            {
                return await _UpdateImpl_NoVersioningAsync<TEntity>(model, trackedEnvelope, attachmentId, modelChanging, attachmentChanging);
            }
        }
        #endregion
        #endregion
    }
}
