/*
 * Reads attachments as deserialized objects through a cache, checks that an attachment row belongs
 * to an entity's collection, deletes envelopes, and holds the argument and permission guards that
 * the public operations run first. Delete and DeleteAsync run their guards in a fixed order. The
 * delete policy then chooses a soft delete, which flags the tracked envelope, or a hard delete,
 * which also removes the attachment rows reached by following PreviousId links from each starting
 * attachment. Both paths fire a before-trigger and an after-trigger around a save that is tried up
 * to six times. The synchronous paths clear caches in finally blocks. Each sync method has an
 * async twin with the same steps.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Returns the deserialized attachment object without any ownership or permission check. A
        /// null or empty id returns null. A cache hit returns the cached object once the attachment
        /// is found to belong to TEntity's collection, skipping the deserializer and the content read.
        /// </summary>
        private TValue GetAttachmentObjectById_NoChecking<TEntity, TValue>(string attachmentId) where TValue : class
        {
            // A null or empty id returns before the cache, so nothing is looked up or validated
            // for it.
            if (String.IsNullOrEmpty(attachmentId))
                return null;

            // On a cache hit the object is returned only after Attachment_Valid confirms that the
            // row still exists and that its OwnerCollection matches TEntity. A missing row or an
            // attachment from another collection throws even though the object was cached.
            if (_attachmentCacheManager.TryGetAttachmentObject<TValue>(attachmentId, out var attObj))
            {
                Attachment_Valid<TEntity>(attachmentId);
                return attObj;
            }

            // A missing deserializer for TValue throws before any stream is opened, so no content
            // is read for a type that cannot be decoded.
            var deserializer = _attachmentSerializers.GetDeserializer<TValue>();
            if (deserializer == null)
                throw new AttachmentDeserializerNotRegisteredException<TValue>();

            // This is the size handed to the cache. It stays 0 when the stream is neither a
            // MemoryStream nor a ReadableAttachmentStream, or when the deserializer stops reading
            // before the end.
            long approximateSize = 0;

            // The stream is opened outside the try, so a failure while fetching it surfaces
            // unchanged rather than as AttachmentDeserializationException. The using disposes the
            // stream before the result is cached.
            using (var sr = GetAttachmentById_NoChecking<TEntity>(attachmentId))
            {
                try
                {
                    // A MemoryStream already knows its length. A ReadableAttachmentStream reports
                    // its size only through OnReadToEnd, so the handler must be attached before
                    // the deserializer consumes the stream; for example, reading 4096 bytes to the
                    // end sets approximateSize to 4096.
                    if (sr is MemoryStream ms)
                        approximateSize = ms.Length;
                    else if (sr is ReadableAttachmentStream ras)
                        ras.OnReadToEnd += (long size) => { approximateSize = size; };
                    // Blocks on the async deserializer so this sync method can return a result;
                    // any exception it throws is wrapped below.
                    attObj = deserializer(sr).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    // The caught exception is kept as the inner exception.
                    throw new AttachmentDeserializationException<TValue>(ex);
                }
            }
            // Only a freshly deserialized object reaches this line, so the cache is filled once
            // per miss with the size measured above.
            _attachmentCacheManager.SetAttachmentObject<TValue>(attachmentId, attObj, approximateSize);
            return attObj;
        }

        /// <summary>
        /// Async twin of GetAttachmentObjectById_NoChecking, with the same steps and caching. The
        /// ownership check on a cache hit and the deserializer call are awaited instead of blocked
        /// on, while the stream is still obtained through the synchronous
        /// GetAttachmentById_NoChecking.
        /// </summary>
        private async Task<TValue> GetAttachmentObjectById_NoCheckingAsync<TEntity, TValue>(string attachmentId) where TValue : class
        {
            if (String.IsNullOrEmpty(attachmentId))
                return null;

            if (_attachmentCacheManager.TryGetAttachmentObject<TValue>(attachmentId, out var attObj))
            {
                // As in the sync path, a cached object is checked against the current row, so it
                // is not returned for a deleted attachment or one from another collection.
                await Attachment_ValidAsync<TEntity>(attachmentId);
                return attObj;
            }

            var deserializer = _attachmentSerializers.GetDeserializer<TValue>();
            if (deserializer == null)
                throw new AttachmentDeserializerNotRegisteredException<TValue>();

            long approximateSize = 0;

            using (var sr = GetAttachmentById_NoChecking<TEntity>(attachmentId))
            {
                try
                {
                    if (sr is MemoryStream ms)
                        approximateSize = ms.Length;
                    else if (sr is ReadableAttachmentStream ras)
                        ras.OnReadToEnd += (long size) => { approximateSize = size; };
                    // Awaited inside the try, so faults from the returned task are wrapped just
                    // like synchronous throws.
                    attObj = await deserializer(sr);
                }
                catch (Exception ex)
                {
                    throw new AttachmentDeserializationException<TValue>(ex);
                }
            }
            _attachmentCacheManager.SetAttachmentObject<TValue>(attachmentId, attObj, approximateSize);
            return attObj;
        }

        /// <summary>
        /// Confirms that the attachment row exists in TEntity's plugin attachment table and that
        /// its OwnerCollection equals TEntity's simple name; otherwise it throws
        /// AttachmentNotFoundException or AttachmentNotBelongToCollectionException. A null id skips
        /// the check, while an empty string is queried like any other id.
        /// </summary>
        private void Attachment_Valid<TEntity>(string attachmentId)
        {
            if (attachmentId is null)
                return;

            var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();

            // Projects only OwnerCollection from an untracked query, so attachment content is not
            // loaded and the session's change tracker is untouched.
            var ownerCollection = (GetDbSet(attType) as IQueryable<AttachmentStore>)
                .AsNoTracking()
                .Where(a => a.Id == attachmentId)
                .Select(a => new { a.OwnerCollection })
                .FirstOrDefault();

            if (ownerCollection is null)
                throw new AttachmentNotFoundException<TEntity>(attachmentId);
            // Compares against typeof(TEntity).Name, which has no namespace: for an entity type
            // Order, the row must carry OwnerCollection "Order".
            if (ownerCollection.OwnerCollection != typeof(TEntity).Name)
                throw new AttachmentNotBelongToCollectionException<TEntity>(attachmentId);
        }
        /// <summary>
        /// Async twin of Attachment_Valid, with the same rules and exceptions.
        /// </summary>
        private async Task Attachment_ValidAsync<TEntity>(string attachmentId)
        {
            if (attachmentId is null)
                return;

            var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();

            var ownerCollection = await (GetDbSet(attType) as IQueryable<AttachmentStore>)
                .AsNoTracking()
                .Where(a => a.Id == attachmentId)
                .Select(a => new { a.OwnerCollection })
                .FirstOrDefaultAsync();

            if (ownerCollection is null)
                throw new AttachmentNotFoundException<TEntity>(attachmentId);
            if (ownerCollection.OwnerCollection != typeof(TEntity).Name)
                throw new AttachmentNotBelongToCollectionException<TEntity>(attachmentId);
        }

        /// <summary>
        /// Gives other parts of the session an untracked query over the attachment table that the
        /// data model provider maps to TEntity.
        /// </summary>
        internal IQueryable<AttachmentStore> GetAttachmentQueryRoot<TEntity>()
        {
            var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            return (GetDbSet(attType) as IQueryable<AttachmentStore>).AsNoTracking();
        }

        #region DELETE
        /// <summary>
        /// The entity type and id are checked before the collection permission, and all three
        /// before any envelope is loaded, so an invalid call fails before the delete reads the row.
        /// </summary>
        public Envelope<TEntity> Delete<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            _EnsureEntityIdIsNotEmpty(id);

            _EnsureCollectionPermission<TEntity>(Operations.Delete);

            // The delete policy decides per entity type: a soft delete keeps the row and marks it,
            // while a hard delete removes the row and its attachments.
            if (_deletePolicy.SupportSoftDelete<TEntity>())
            {
                return _SoftDelete<TEntity>(id);
            }
            else
            {
                return _HardDelete<TEntity>(id);
            }
        }
        /// <summary>
        /// Async twin of Delete, in which the collection permission check is awaited.
        /// </summary>
        public async Task<Envelope<TEntity>> DeleteAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            _EnsureEntityIdIsNotEmpty(id);

            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Delete);

            if (_deletePolicy.SupportSoftDelete<TEntity>())
            {
                return await _SoftDeleteAsync<TEntity>(id);
            }
            else
            {
                return await _HardDeleteAsync<TEntity>(id);
            }
        }

        /// <summary>
        /// Only the envelope's Id is used, so the rest of the passed envelope, including its value,
        /// plays no part in the delete.
        /// </summary>
        public Envelope<TEntity> Delete<TEntity>(Envelope<TEntity> envelope)
        {
            return Delete<TEntity>(envelope.Id);
        }
        public async Task<Envelope<TEntity>> DeleteAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await DeleteAsync<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Walks each attachment chain by yielding the starting id, then repeatedly looking up the
        /// row whose PreviousId equals the current id and yielding it until no successor exists.
        /// For a chain A, B (PreviousId A), C (PreviousId B), it yields A, B and C after four
        /// queries, the last of which returns null. The method is lazy, so queries run one per step
        /// only as the caller enumerates.
        /// </summary>
        private IEnumerable<string> GetChunkedAttachments(IQueryable<AttachmentStore> queryRoot, IEnumerable<string> primaryAttachments)
        {
            foreach (var primaryAttachment in primaryAttachments)
            {
                var currentId = primaryAttachment;
                while (currentId != null)
                {
                    yield return currentId;
                    // FirstOrDefault runs the query at once with the current value of currentId,
                    // so each step follows the id just yielded. If several rows shared one
                    // PreviousId, only the first one returned would be followed.
                    currentId = queryRoot.Where(a => a.PreviousId == currentId).Select(a => a.Id).FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// Async twin of GetChunkedAttachments, which awaits each successor lookup so chains can be
        /// consumed with await foreach.
        /// </summary>
        private async IAsyncEnumerable<string> GetChunkedAttachmentsAsync(IQueryable<AttachmentStore> queryRoot, IEnumerable<string> primaryAttachments)
        {
            foreach (var primaryAttachment in primaryAttachments)
            {
                var currentId = primaryAttachment;
                while (currentId != null)
                {
                    yield return currentId;
                    currentId = await queryRoot.Where(a => a.PreviousId == currentId).Select(a => a.Id).FirstOrDefaultAsync();
                }
            }
        }
        /// <summary>
        /// Loads the tracked envelope without an ACL check, then checks the row ACL for Delete
        /// itself, so permission is judged against the loaded envelope.
        /// </summary>
        private Envelope<TEntity> _SoftDelete<TEntity>(string id)
        {
            var trackedEnv = _GetTrackedEnvelopeNoAclChecking<TEntity>(id, true);
            _EnsureEntityRowAcl<TEntity>(trackedEnv, Operations.Delete);

            // The soft-deleting trigger runs before the flags are set, so handlers see the
            // envelope unchanged, and an exception they throw stops the delete before anything is
            // saved.
            _triggerService.OnSoftDeletingEnvelope(this, trackedEnv);

            // Stamps the flag together with local time from DateTime.Now and the current user's
            // key.
            trackedEnv.IsSoftDeleted = true;
            trackedEnv.DeletedAt = DateTime.Now;
            trackedEnv.DeletedBy = CurrentUser.Key;
            try
            {
                TryBeginTransaction();
                // Allows up to six attempts. When attempt n fails with a conflict and n is between
                // 1 and 5, the loop retries; at n = 6 the exception is rethrown. For example,
                // three conflicts followed by a success break out on the fourth SaveChanges call.
                for (int retryCount = 1; ; retryCount++)
                {
                    try
                    {
                        _dbContext.SaveChanges();
                        break;
                    }
                    catch (DbUpdateException ex)
                    {
                        // A DbUpdateException without entries gives no entry to refresh, so it is
                        // rethrown right after a warning.
                        if (!ex.Entries.Any())
                        {
                            _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                            throw;
                        }
                        if (retryCount > 5)
                        {
                            throw;
                        }
                        _logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");
                        // Refreshes the envelope's original values from the database so the next
                        // SaveChanges compares against the current row, then re-stamps the delete
                        // fields with a fresh time. First throws if the envelope is not among the
                        // failed entries.
                        var entry = ex.Entries.First(e => e.Entity == trackedEnv);
                        entry.OriginalValues.SetValues(entry.GetDatabaseValues());
                        trackedEnv.IsSoftDeleted = true;
                        trackedEnv.DeletedAt = DateTime.Now;
                        trackedEnv.DeletedBy = CurrentUser.Key;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs every exception that escapes the loop and wraps it in
                // DatabaseAccessException, whether it was rethrown after retries, had no entries
                // or came from TryBeginTransaction.
                _logger.LogError(ex, $"SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                // Runs whether or not the save succeeded. Detaching the envelope and its loaded
                // Value entry keeps the shared context from carrying their state into later
                // SaveChanges calls in this session.
                _dbContext.Entry(trackedEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(trackedEnv).State = EntityState.Detached;

                _cacheScope?.LogEntityChanges(trackedEnv.Id);
            }
            // The soft-deleted trigger fires only after a successful save, because any failure
            // above has already thrown.
            _triggerService.OnSoftDeletedEnvelope(this, trackedEnv);
            return trackedEnv;
        }
        /// <summary>
        /// Async twin of _SoftDelete, with the same trigger order, six-attempt limit, wrapping and
        /// detaching.
        /// </summary>
        private async Task<Envelope<TEntity>> _SoftDeleteAsync<TEntity>(string id)
        {
            var trackedEnv = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id, true);
            await _EnsureEntityRowAclAsync<TEntity>(trackedEnv, Operations.Delete);

            _triggerService.OnSoftDeletingEnvelope(this, trackedEnv);

            trackedEnv.IsSoftDeleted = true;
            trackedEnv.DeletedAt = DateTime.Now;
            trackedEnv.DeletedBy = CurrentUser.Key;

            try
            {
                TryBeginTransaction();
                for (int retryCount = 1; ; retryCount++)
                {
                    try
                    {
                        await _dbContext.SaveChangesAsync();
                        break;
                    }
                    catch (DbUpdateException ex)
                    {
                        if (!ex.Entries.Any())
                        {
                            _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                            throw;
                        }
                        if (retryCount > 5)
                        {
                            throw;
                        }
                        _logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");
                        var entry = ex.Entries.First(e => e.Entity == trackedEnv);
                        entry.OriginalValues.SetValues(entry.GetDatabaseValues());
                        trackedEnv.IsSoftDeleted = true;
                        trackedEnv.DeletedAt = DateTime.Now;
                        trackedEnv.DeletedBy = CurrentUser.Key;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                _dbContext.Entry(trackedEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(trackedEnv).State = EntityState.Detached;

                _cacheScope?.LogEntityChanges(trackedEnv.Id);
            }
            _triggerService.OnSoftDeletedEnvelope(this, trackedEnv);
            return trackedEnv;
        }

        /// <summary>
        /// Reads the primary attachment id before the removal so that its cache entries can be
        /// cleared after the save, and checks the row ACL on the loaded envelope before the
        /// deleting trigger runs.
        /// </summary>
        private Envelope<TEntity> _HardDelete<TEntity>(string id)
        {
            var trackedEnv = _GetTrackedEnvelopeNoAclChecking<TEntity>(id, true);
            var primaryAttId = trackedEnv.AttachmentId;

            _EnsureEntityRowAcl<TEntity>(trackedEnv, Operations.Delete);

            _triggerService.OnDeletingEnvelope(this, trackedEnv);

            // Remove only marks the entry Deleted; nothing reaches the database until SaveChanges
            // below, which sends it together with the attachment rows.
            var entry = _dbContext.Remove(trackedEnv);

            // For a versioned type, the attachments of every revision referencing this id are
            // gathered, since each revision may point to its own chain.
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
                // Builds attachment rows as stubs through the plugin type's first non-public
                // instance constructor, wrapping an AttachmentStore that carries only the Id, so
                // rows are deleted by key without loading their content.
                var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];

                var attIds = _dbContext.Set<Revision<TEntity>>()
                    .AsNoTracking()
                    .Where(r => r.RefId == id && r.AttachmentId != null && r.AttachmentId.Length > 0)
                    .Select(r => r.AttachmentId)
                    .ToList();

                // Applies Distinct to both the starting ids and the walked ids, so a chain shared
                // by several revisions is marked once; two tracked instances with one key would
                // clash in the change tracker.
                var primaryAtts = attIds.Distinct();
                // The ToList before the projection runs the whole walk first, so every successor
                // query finishes before any stub is created.
                var records = GetChunkedAttachments(GetDbSet(attType) as IQueryable<AttachmentStore>, primaryAtts).Distinct().ToList()
                    .Select(aid => new AttachmentStore { Id = aid })
                    .Select(s => attachmentConstructor.Invoke(new[] { s }))
                    .ToList();

                // RemoveRange is skipped when no revision has an attachment.
                if (records.Any())
                {
                    _dbContext.RemoveRange(records);
                }
            }
            else if (!string.IsNullOrEmpty(trackedEnv.AttachmentId))
            {
                // Without versioning, only the envelope's current attachment chain is removed, and
                // only when its AttachmentId is non-empty; no Distinct is applied here.
                var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
                var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];

                var records = GetChunkedAttachments(GetDbSet(attType) as IQueryable<AttachmentStore>, new[] { trackedEnv.AttachmentId }).ToList()
                    .Select(aid => new AttachmentStore { Id = aid })
                    .Select(s => attachmentConstructor.Invoke(new[] { s }))
                    .ToList();//First convert to List to avoid repeated enumeration, and then remove attachment from databse.

                _dbContext.RemoveRange(records);
            }

            try
            {
                TryBeginTransaction();
                // Uses the same six-attempt loop as soft delete.
                for (int retryCount = 1; ; retryCount++)
                {
                    try
                    {
                        _dbContext.SaveChanges();
                        break;
                    }
                    catch (DbUpdateException ex)
                    {
                        if (!ex.Entries.Any())
                        {
                            _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                            throw;
                        }
                        if (retryCount > 5)
                        {
                            throw;
                        }
                        // On a conflict, the envelope's entry is set back to Deleted so that the
                        // retry issues the delete again.
                        ex.Entries.First(e => e.Entity == trackedEnv).State = EntityState.Deleted;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                // Sits in finally, so the primary attachment's cached object and stream are
                // dropped, and the entity and ACL changes are logged, even when the save fails.
                _attachmentCacheManager.RemoveAttachmentObject(primaryAttId);
                _attachmentCacheManager.RemoveAttachmentStream(primaryAttId);

                _cacheScope?.LogEntityChanges(id);
                _cacheScope?.LogAclChanges(id);
            }
            // Returns the removed envelope through its change-tracker entry.
            _triggerService.OnDeletedEnvelope(this, entry.Entity);
            return entry.Entity;
        }
        /// <summary>
        /// Async twin of _HardDelete that marks attachment ids for removal while the chain walk
        /// streams in, using a HashSet instead of Distinct.
        /// </summary>
        private async Task<Envelope<TEntity>> _HardDeleteAsync<TEntity>(string id)
        {
            var trackedEnv = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id, true);
            var primaryAttId = trackedEnv.AttachmentId;

            await _EnsureEntityRowAclAsync<TEntity>(trackedEnv, Operations.Delete);

            _triggerService.OnDeletingEnvelope(this, trackedEnv);

            var entry = _dbContext.Remove(trackedEnv);

            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
                var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];

                var attIds = await _dbContext.Set<Revision<TEntity>>()
                    .AsNoTracking()
                    .Where(r => r.RefId == id && r.AttachmentId != null && r.AttachmentId.Length > 0)
                    .Select(r => r.AttachmentId)
                    .ToListAsync();

                var primaryAtts = attIds.Distinct();

                // Holds the ids already removed, so a chain shared by several revisions is marked
                // once. For two revisions sharing chain A, B, the walk yields A, B, A, B, and only
                // the first two cause Remove calls.
                HashSet<string> processed = new HashSet<string>();
                await foreach (var aid in GetChunkedAttachmentsAsync(GetDbSet(attType) as IQueryable<AttachmentStore>, primaryAtts))
                {
                    if (!processed.Contains(aid))
                    {
                        var s = new AttachmentStore { Id = aid };
                        var record = attachmentConstructor.Invoke(new object[] { s });
                        _dbContext.Remove(record);
                        processed.Add(aid);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(trackedEnv.AttachmentId))
            {
                var attType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
                var attachmentConstructor = attType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];

                HashSet<string> processed = new HashSet<string>();
                await foreach (var aid in GetChunkedAttachmentsAsync(GetDbSet(attType) as IQueryable<AttachmentStore>, new[] { trackedEnv.AttachmentId }))
                {
                    if (!processed.Contains(aid))
                    {
                        var s = new AttachmentStore { Id = aid };
                        var record = attachmentConstructor.Invoke(new object[] { s });
                        _dbContext.Remove(record);
                        processed.Add(aid);
                    }
                }
            }

            // Passes cache invalidation and change logging as a delegate to TrySaveChangesAsync
            // instead of writing them in a finally block here.
            await TrySaveChangesAsync(delegate
            {
                _attachmentCacheManager.RemoveAttachmentObject(primaryAttId);
                _attachmentCacheManager.RemoveAttachmentStream(primaryAttId);

                _cacheScope?.LogEntityChanges(id);
                _cacheScope?.LogAclChanges(id);
            });
            _triggerService.OnDeletedEnvelope(this, entry.Entity);
            return entry.Entity;
        }
        #endregion

        #region DENY
        /// <summary>
        /// Throws NoCollectionPermissionException when the HasCollectionPermissions extension on
        /// this session denies the operation on TEntity's collection.
        /// </summary>
        private void _EnsureCollectionPermission<TEntity>(Operations operations)
        {
            if (!this.HasCollectionPermissions<TEntity>(operations))
                throw new NoCollectionPermissionException<TEntity>(operations);
        }
        private async Task _EnsureCollectionPermissionAsync<TEntity>(Operations operations)
        {
            if (!await this.HasCollectionPermissionsAsync<TEntity>(operations))
                throw new NoCollectionPermissionException<TEntity>(operations);
        }

        /// <summary>
        /// Rejects types that the data model provider does not treat as entity types.
        /// </summary>
        private void _EnsureEntityTypeIsValid<TEntity>()
        {
            if (!_dataModelProvider.IsEntityType<TEntity>())
                throw new InvalidEntityTypeException<TEntity>();
        }
        /// <summary>
        /// string.IsNullOrEmpty rejects null and "" but lets whitespace such as " " through; the
        /// same holds for the user, role and attachment id guards below.
        /// </summary>
        private void _EnsureEntityIdIsNotEmpty(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new InvalidIdException();
        }
        private void _EnsureUserIdIsNotEmpty(string userId)
        {
            if (string.IsNullOrEmpty(userId))
                throw new InvalidUserKeyException();
        }
        private void _EnsureRoleIsNotEmpty(string role)
        {
            if (string.IsNullOrEmpty(role))
                throw new InvalidRoleException();
        }
        private void _EnsureAttachmentIdIsNotEmpty(string attachmentId)
        {
            if (string.IsNullOrEmpty(attachmentId))
                throw new EmptyAttachmentIdException();
        }
        /// <summary>
        /// Null passes unchecked, and any value below 1 throws: 0 raises
        /// InvalidVersionException(0), while 1 is the lowest revision accepted.
        /// </summary>
        private void _EnsureRevisionValueIsValid(int? revision)
        {
            if (revision != null && revision < 1)
                throw new InvalidVersionException(revision.Value);
        }
        private void _EnsureModelIsNotEmpty<TEntity>(TEntity model)
        {
            if (model is null)
                throw new EmptyParameterEntityException<TEntity>();
        }
        /// <summary>
        /// Rejects a stream that exists but cannot be read, the same as a null one.
        /// </summary>
        private void _EnsureAttachmentContentNotNull(Stream content)
        {
            if (content is null || !content.CanRead)
                throw new InvalidStreamException();
        }
        /// <summary>
        /// Fails revision operations for types that the data model provider does not mark as
        /// versioned.
        /// </summary>
        private void _EnsureRevisionIsEnabled<TEntity>()
        {
            if (!_dataModelProvider.IsVersioned<TEntity>())
                throw new RevisionDisabledException<TEntity>();
        }
        /// <summary>
        /// Checks the row permission from an id and a creator key alone, without first confirming
        /// that the row exists, and throws NoEntityPermissionException with the operation and id
        /// when permission is denied.
        /// </summary>
        private void _EnsureEntityRowAcl<TEntity>(string id, string createdBy, Operations operations)
        {
            if (!_HasRowPermissionWithoutExistenceChecking<TEntity>(id, createdBy, operations))
                throw new NoEntityPermissionException<TEntity>(operations, id);
        }
        #endregion
    }
}
