/*
 * Restores soft-deleted envelopes and deletes older revisions of an entity, each in a synchronous
 * and an asynchronous form that follow the same steps. Every public method first validates the
 * entity type and id and checks collection permission, then checks row ACL before changing
 * anything. Restore loads the envelope with tracking, clears its deletion fields and saves with a
 * bounded retry on concurrency conflicts. It then resets the tracked entries to Unchanged and logs
 * the change to the cache scope. Revision deletion reads revision keys without tracking, removes
 * revisions and their unshared attachments through key-only stub entities, and commits through
 * TrySaveChanges.
 */
using System.Data;
using System.Reflection;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Configuration;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Returns the tracked envelope either way, but only a soft-deleted one is written to the
        /// database; a caller without Update row rights gets an exception before any change.
        /// </summary>
        public Envelope<TEntity> RestoreSoftDeleted<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);

            _EnsureCollectionPermission<TEntity>(Operations.Update);

            // searchSoftDeleted lets the lookup find soft-deleted rows, the only case with work to
            // do; row ACL is left to the explicit checks that follow.
            var trackedEnv = _GetTrackedEnvelopeNoAclChecking<TEntity>(id, searchSoftDeleted: true);
            // Comparing with true sends false and null alike down this path, so an envelope that
            // is not soft-deleted is returned with no save.
            if (trackedEnv.IsSoftDeleted != true)
            {
                // The envelope and its Value go back only to a caller with the row rights.
                _EnsureEntityRowAcl(trackedEnv, Operations.Update);
                // Marking the Value entry and the envelope Unchanged keeps a later SaveChanges on
                // this shared context from writing either of them.
                _dbContext.Entry(trackedEnv).Reference("Value").TargetEntry!.State = EntityState.Unchanged;
                _dbContext.Entry(trackedEnv).State = EntityState.Unchanged;
                return trackedEnv;
            }

            // A soft-deleted record gets the same row ACL check before it is restored.
            _EnsureEntityRowAcl(trackedEnv, Operations.Update);
            // Clearing the flag, the deletion time and the deleting user is the whole restore; the
            // same three fields are set again after each conflict refresh below.
            trackedEnv.IsSoftDeleted = false;
            trackedEnv.DeletedAt = null;
            trackedEnv.DeletedBy = null;
            
            // Any exception raised in this block is logged and wrapped as DatabaseAccessException,
            // including the rethrows below and a failure from TryBeginTransaction.
            try
            {
                TryBeginTransaction();
                // When doing the restoring action, the rest operations that may change the procotols' states should be declined.

                var maxRetry = 1;
                // The loop ends only on a successful save or an exception. maxRetry starts at 1
                // and is checked after each failed save, so saves run with values 1 through 6 and
                // the sixth failure is rethrown: six attempts, five retries.
                while (true)
                {
                    try
                    {
                        _dbContext.SaveChanges();
                        break;
                    }
                    catch (DbUpdateException dbUpdateEx)
                    {
                        // Without conflicting entries there is nothing to refresh, so the error is
                        // rethrown at once instead of being retried.
                        if (!dbUpdateEx.Entries.Any())
                        {
                            _logger.LogWarning(
                                $"EFCore issue met in {nameof(_dbContext.SaveChanges)} due to empty entries on {nameof(DbUpdateException)}.{nameof(DbUpdateException.Entries)}.");
                            throw;
                        }

                        if (maxRetry > 5)
                        {
                            throw;
                        }

                        _logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");
                        
                        // Picks the envelope's own entry from the conflicting ones; if it is not
                        // among them First throws, and the outer catch wraps that exception too.
                        var en = dbUpdateEx.Entries.First(e => e.Entity == trackedEnv);
                        // Loading the current database row into the original values makes the next
                        // save compare against what is stored now, so the same conflict is not
                        // raised again.
                        en.OriginalValues.SetValues(en.GetDatabaseValues()!);
                        // The restore values are set again on top of the refreshed originals so
                        // the next save still writes them.
                        trackedEnv.IsSoftDeleted = false;
                        trackedEnv.DeletedAt = null;
                        trackedEnv.DeletedBy = null;
                        maxRetry += 1;
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure that reaches here is logged with this message, not only exhausted
                // retries, and is rethrown wrapped.
                _logger.LogError(ex, $"{nameof(_dbContext.SaveChanges)} failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                // Runs on success and on failure: both entries return to Unchanged so the shared
                // context carries no pending restore into later saves, and the cache scope, when
                // there is one, is told the envelope changed.
                _dbContext.Entry(trackedEnv).Reference("Value").TargetEntry!.State =
                    EntityState.Unchanged;
                _dbContext.Entry(trackedEnv).State =
                    EntityState.Unchanged;
                _cacheScope?.LogEntityChanges(trackedEnv.Id);
            }

            return trackedEnv;
        }

        /// <summary>
        /// Same steps as the synchronous overload with the collection permission, row ACL and save
        /// awaited; the envelope lookup and the transaction start stay synchronous.
        /// </summary>
        public async Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);


            // As in the sync overload, the envelope is loaded and tracked without ACL checks. The
            // row ACL check follows on both paths.
            var trackedEnv = _GetTrackedEnvelopeNoAclChecking<TEntity>(id, searchSoftDeleted: true);
            // Not soft-deleted: after the row ACL check the entries are reset to Unchanged and the
            // envelope is returned.
            if (trackedEnv.IsSoftDeleted != true)
            {
                await _EnsureEntityRowAclAsync(trackedEnv, Operations.Update);
                _dbContext.Entry(trackedEnv).Reference("Value").TargetEntry!.State = EntityState.Unchanged;
                _dbContext.Entry(trackedEnv).State = EntityState.Unchanged;
                return trackedEnv;
            }

            await _EnsureEntityRowAclAsync(trackedEnv, Operations.Update);
            trackedEnv.IsSoftDeleted = false;
            trackedEnv.DeletedAt = null;
            trackedEnv.DeletedBy = null;
            
            try
            {
                TryBeginTransaction();
                // When doing the restoring action, the rest operations that may change the procotols' states should be declined.

                var maxRetry = 1;
                while (true)
                {
                    try
                    {
                        // Same bounded retry as the synchronous overload: at most six save
                        // attempts before the last failure is rethrown.
                        await _dbContext.SaveChangesAsync();
                        break;
                    }
                    catch (DbUpdateException dbUpdateEx)
                    {
                        if (!dbUpdateEx.Entries.Any())
                        {
                            _logger.LogWarning(
                                $"EFCore issue met in {nameof(_dbContext.SaveChangesAsync)} due to empty entries on {nameof(DbUpdateException)}.{nameof(DbUpdateException.Entries)}.");
                            throw;
                        }

                        if (maxRetry > 5)
                        {
                            throw;
                        }

                        _logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");

                        var en = dbUpdateEx.Entries.First(e => e.Entity == trackedEnv);
                        // The awaited database values replace the originals before the restore
                        // fields are set again.
                        en.OriginalValues.SetValues(await en.GetDatabaseValuesAsync());
                        trackedEnv.IsSoftDeleted = false;
                        trackedEnv.DeletedAt = null;
                        trackedEnv.DeletedBy = null;
                        maxRetry += 1;
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(_dbContext.SaveChangesAsync)} failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                _dbContext.Entry(trackedEnv).Reference("Value").TargetEntry!.State =
                    EntityState.Unchanged;
                _dbContext.Entry(trackedEnv).State =
                    EntityState.Unchanged;
                _cacheScope?.LogEntityChanges(trackedEnv.Id);
            }

            return trackedEnv;
        }

        /// <summary>
        /// Only the Id of the passed envelope is used; its other fields play no part in the
        /// restore.
        /// </summary>
        public Envelope<TEntity> RestoreSoftDeleted<TEntity>(Envelope<TEntity> envelope)
        {
            return RestoreSoftDeleted<TEntity>(envelope.Id);
        }
        
        public async Task<Envelope<TEntity>> RestoreSoftDeletedAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await RestoreSoftDeletedAsync<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Collection access is checked as Update but row access as Delete. A null version removes
        /// every revision except the latest; a given version removes only that one, and its single
        /// report is wrapped in a list.
        /// </summary>
        public IReadOnlyList<IRevisionDeletionReport> DeleteRevision<TEntity>(string entityId, int? version = default)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(entityId);
            _EnsureCollectionPermission<TEntity>(Operations.Update);
            _EnsureRevisionValueIsValid(version);
            _EnsureRevisionIsEnabled<TEntity>();

            // Reads only the creator, without tracking, because that is what the row ACL check
            // takes instead of a full envelope.
            var envCreator = _GetNoTrackingEntityCreatedBy<TEntity>(entityId);
            _EnsureEntityRowAcl<TEntity>(entityId, envCreator, Operations.Delete);

            return version == null
                ? _DeleteAllRevisionsExceptLatest<TEntity>(entityId)
                : new List<IRevisionDeletionReport>() { _DeleteSingleRevision<TEntity>(entityId, version.Value) };
        }

        /// <summary>
        /// Mirrors DeleteRevision, with permission checks, creator lookup and deletion awaited.
        /// </summary>
        public async Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionAsync<TEntity>(string entityId, int? version = default)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(entityId);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);
            _EnsureRevisionValueIsValid(version);
            _EnsureRevisionIsEnabled<TEntity>();

            var envCreator = await _GetNoTrackingEntityCreatedByAsync<TEntity>(entityId);
            await _EnsureEntityRowAclAsync<TEntity>(entityId, envCreator, Operations.Delete);

            return version == null
                ? await _DeleteAllRevisionsExceptLatestAsync<TEntity>(entityId)
                : new List<IRevisionDeletionReport>() { await _DeleteSingleRevisionAsync<TEntity>(entityId, version.Value) };
        }


        /// <summary>
        /// Each version is validated before anything is read; the HashSet then drops duplicates, so
        /// {2, 2, 3} is handled as {2, 3}. ignoreWrongVersions is passed through unchanged.
        /// </summary>
        public IReadOnlyList<IRevisionDeletionReport> DeleteRevisions<TEntity>(string entityId, IEnumerable<int> versions, bool ignoreWrongVersions = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(entityId);
            _EnsureCollectionPermission<TEntity>(Operations.Update);
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureArgumentNotNull(versions, nameof(versions));
            foreach (var item in versions)
            {
                _EnsureRevisionValueIsValid(item);
            }

            var envCreator = _GetNoTrackingEntityCreatedBy<TEntity>(entityId);
            _EnsureEntityRowAcl<TEntity>(entityId, envCreator, Operations.Delete);
            return _DeleteMulitpleRevisions<TEntity>(entityId, new HashSet<int>(versions), ignoreWrongVersions);
        }

        /// <summary>
        /// Mirrors DeleteRevisions; the versions are validated synchronously before the awaited
        /// reads.
        /// </summary>
        public async Task<IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionsAsync<TEntity>(string entityId, IEnumerable<int> versions,
            bool ignoreWrongVersions = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(entityId);
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);
            _EnsureRevisionIsEnabled<TEntity>();
            _EnsureArgumentNotNull(versions, nameof(versions));
            foreach (var item in versions)
            {
                _EnsureRevisionValueIsValid(item);
            }

            var envCreator = await _GetNoTrackingEntityCreatedByAsync<TEntity>(entityId);
            await _EnsureEntityRowAclAsync<TEntity>(entityId, envCreator, Operations.Delete);

            return await _DeleteMulitpleRevisionsAsync<TEntity>(entityId, new HashSet<int>(versions), ignoreWrongVersions);
        }

        /// <summary>
        /// Deletes one non-latest revision, plus its attachment when no other revision of the
        /// entity uses it. Throws if the version does not exist or is the latest.
        /// </summary>
        private IRevisionDeletionReport _DeleteSingleRevision<TEntity>(string entityId, int version)
        {
            // The report is built as succeeded up front and is returned only if TrySaveChanges
            // returns.
            var report = new RevisionDeletionReport()
            {
                Succeeded = true,
                Version = version,
                Exception = null
            };

            // Projects id, version and attachment id of every revision of the entity without
            // tracking, so the checks run in memory and the key-only stubs attached later do not
            // collide with tracked copies of the same rows.
            var revItems = _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId)
                .Select(r => new { r.Id, r.Version, r.AttachmentId }).ToList();

            var targetRev = revItems.FirstOrDefault(r => r.Version == version);
            if (targetRev == null)
            {
                throw new RevisionNotFoundException<TEntity>(entityId, version);
            }

            // Example: with versions 1, 2 and 3, asking for 3 throws here while 1 or 2 go on.
            var latestVersion = revItems.Max(r => r.Version);
            if (targetRev.Version == latestVersion)
            {
                throw new CannotDeleteLatestRevisionException<TEntity>(latestVersion);
            }

            var store = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            var distinctAttachments = new HashSet<string>();

            // The attachment goes only when the target is its sole user; if versions 1 and 2 both
            // point at attachment A, deleting version 1 keeps A.
            if (targetRev.AttachmentId != null
                && revItems.Count(r => r.AttachmentId == targetRev.AttachmentId) == 1)
            {
                // GetChunkedAttachments yields the store ids to remove for that attachment; the
                // set keeps each id once.
                foreach (var item in GetChunkedAttachments(GetDbSet(store) as IQueryable<AttachmentStore>,
                             new[] { targetRev.AttachmentId }))
                {
                    distinctAttachments.Add(item);
                }
            }

            // A stub carrying only the key lets Remove mark the revision Deleted without loading
            // it.
            var revMock = new Revision<TEntity>() { Id = targetRev.Id };
            _dbContext.Remove(revMock);

            if (distinctAttachments.Any())
            {
                // The plugin attachment type is built through its first non-public instance
                // constructor from an AttachmentStore holding just the id, and the result is
                // removed as a key-only stub like the revision.
                var ctor = store.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var item in distinctAttachments)
                {
                    var attMock = new AttachmentStore() { Id = item };
                    var att = ctor.Invoke(new object[] { attMock });
                    _dbContext.Remove(att);
                }
            }

            // Revision and attachment removals are committed in one call with no callback, unlike
            // the all-except-latest path, which hands TrySaveChanges a callback that clears
            // attachment cache entries.
            TrySaveChanges(null);
            return report;
        }

        /// <summary>
        /// Same as the synchronous version except that the revision list is read asynchronously;
        /// the save remains the synchronous TrySaveChanges.
        /// </summary>
        private async Task<IRevisionDeletionReport> _DeleteSingleRevisionAsync<TEntity>(string entityId, int version)
        {
            var report = new RevisionDeletionReport()
            {
                Succeeded = true,
                Version = version,
                Exception = null
            };

            var revItems = await _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId)
                .Select(r => new { r.Id, r.Version, r.AttachmentId }).ToListAsync();

            var targetRev = revItems.FirstOrDefault(r => r.Version == version);
            if (targetRev == null)
            {
                throw new RevisionNotFoundException<TEntity>(entityId, version);
            }

            var latestVersion = revItems.Max(r => r.Version);
            if (targetRev.Version == latestVersion)
            {
                throw new CannotDeleteLatestRevisionException<TEntity>(latestVersion);
            }

            var store = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            var distinctAttachments = new HashSet<string>();

            // Same sharing rule: an attachment referenced by any other revision of the entity is
            // kept.
            if (targetRev.AttachmentId != null
                && revItems.Count(r => r.AttachmentId == targetRev.AttachmentId) == 1)
            {
                foreach (var item in GetChunkedAttachments(GetDbSet(store) as IQueryable<AttachmentStore>,
                             new[] { targetRev.AttachmentId }))
                {
                    distinctAttachments.Add(item);
                }
            }

            var revMock = new Revision<TEntity>() { Id = targetRev.Id };
            _dbContext.Remove(revMock);

            if (distinctAttachments.Any())
            {
                // Stub attachments are built and removed exactly as in the synchronous version.
                var ctor = store.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var item in distinctAttachments)
                {
                    var attMock = new AttachmentStore() { Id = item };
                    var att = ctor.Invoke(new object[] { attMock });
                    _dbContext.Remove(att);
                }
            }

            TrySaveChanges(null);
            return report;
        }


        /// <summary>
        /// Deletes every revision except the highest version in a single save, together with
        /// attachments the latest revision does not use, and returns one succeeded report per
        /// deleted revision.
        /// </summary>
        private IReadOnlyList<IRevisionDeletionReport> _DeleteAllRevisionsExceptLatest<TEntity>(string entityId)
        {
            var reports = new List<RevisionDeletionReport>();

            var revItems = _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId)
                .Select(r => new { r.Id, r.Version, r.AttachmentId }).ToList();

            // No revisions yields an empty list; a lone revision also ends empty below, since it
            // is the latest.
            if (!revItems.Any())
            {
                return reports;
            }

            // If several rows share the highest version, the version filter keeps all of them.
            var latestVersion = revItems.Max(r => r.Version);
            var latestAttchment = revItems.OrderByDescending(r => r.Version).First().AttachmentId;
            var toDeleteRevItems = revItems.Where(r => r.Version != latestVersion).ToList();

            if (!toDeleteRevItems.Any())
            {
                return reports;
            }

            var store = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // Example: v1 uses A, v2 uses A, v3 uses B and v4 (latest) uses A. Then v1 to v3 are
            // deleted, the primary attachments are {B}, and A stays because v4 still uses it. Null
            // attachment ids are skipped.
            var primaryAttachments = toDeleteRevItems.Where(r => r.AttachmentId != null)
                .Where(r => r.AttachmentId != latestAttchment)
                .Select(r => r.AttachmentId).Distinct().ToList();
            var distinctAttachments = new HashSet<string>();

            if (primaryAttachments.Any())
            {
                foreach (var item in GetChunkedAttachments(GetDbSet(store) as IQueryable<AttachmentStore>,
                             primaryAttachments))
                {
                    distinctAttachments.Add(item);
                }
            }

            // Each deleted revision is removed through a key-only stub, so none of them are
            // loaded.
            foreach (var item in toDeleteRevItems)
            {
                var revMock = new Revision<TEntity>() { Id = item.Id };
                _dbContext.Remove(revMock);
            }

            if (distinctAttachments.Any())
            {
                var ctor = store.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var item in distinctAttachments)
                {
                    var attMock = new AttachmentStore() { Id = item };
                    var att = ctor.Invoke(new object[] { attMock });
                    _dbContext.Remove(att);
                }
            }

            // The callback handed to TrySaveChanges clears both the cached object and the cached
            // stream of each removed primary attachment.
            TrySaveChanges(() =>
            {
                if (primaryAttachments.Any())
                {
                    foreach (var item in primaryAttachments)
                    {
                        _attachmentCacheManager.RemoveAttachmentObject(item);
                        _attachmentCacheManager.RemoveAttachmentStream(item);
                    }
                }
            });

            // Reports come from the list read before the save, one per removed version, all marked
            // succeeded.
            return toDeleteRevItems.Select(r => new RevisionDeletionReport()
            {
                Succeeded = true,
                Version = r.Version,
                Exception = null
            }).ToList();
        }

        /// <summary>
        /// Async mirror of the method above; only the revision read is awaited, and the save and
        /// cache callback are the same.
        /// </summary>
        private async Task<IReadOnlyList<IRevisionDeletionReport>> _DeleteAllRevisionsExceptLatestAsync<TEntity>(string entityId)
        {
            var reports = new List<RevisionDeletionReport>();

            var revItems = await _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId)
                .Select(r => new { r.Id, r.Version, r.AttachmentId }).ToListAsync();

            if (!revItems.Any())
            {
                return reports;
            }

            var latestVersion = revItems.Max(r => r.Version);
            // The attachment of the highest-version row is the one kept, even when older revisions
            // share it.
            var latestAttchment = revItems.OrderByDescending(r => r.Version).First().AttachmentId;
            var toDeleteRevItems = revItems.Where(r => r.Version != latestVersion).ToList();

            if (!toDeleteRevItems.Any())
            {
                return reports;
            }

            var store = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // Same rule: distinct non-null attachments of deleted revisions, other than the latest
            // one's.
            var primaryAttachments = toDeleteRevItems.Where(r => r.AttachmentId != null)
                .Where(r => r.AttachmentId != latestAttchment)
                .Select(r => r.AttachmentId).Distinct().ToList();
            var distinctAttachments = new HashSet<string>();

            if (primaryAttachments.Any())
            {
                foreach (var item in GetChunkedAttachments( GetDbSet(store) as IQueryable<AttachmentStore>,
                             primaryAttachments))
                {
                    distinctAttachments.Add(item);
                }
            }

            foreach (var item in toDeleteRevItems)
            {
                var revMock = new Revision<TEntity>() { Id = item.Id };
                // Key-only stubs again, one per revision being deleted.
                _dbContext.Remove(revMock);
            }

            if (distinctAttachments.Any())
            {
                var ctor = store.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var item in distinctAttachments)
                {
                    var attMock = new AttachmentStore() { Id = item };
                    var att = ctor.Invoke(new object[] { attMock });
                    _dbContext.Remove(att);
                }
            }

            // Same cache clean-up callback as the synchronous version.
            TrySaveChanges(() =>
            {
                if (primaryAttachments.Any())
                {
                    foreach (var item in primaryAttachments)
                    {
                        _attachmentCacheManager.RemoveAttachmentObject(item);
                        _attachmentCacheManager.RemoveAttachmentStream(item);
                    }
                }
            });

            // One succeeded report per deleted revision, taken from the list read before the save.
            return toDeleteRevItems.Select(r => new RevisionDeletionReport()
            {
                Succeeded = true,
                Version = r.Version,
                Exception = null
            }).ToList();
        }
    }
}
