/*
 * Deletes chosen older revisions of an entity, together with the attachments they point to, and
 * lets a super user overwrite the created or modified stamps of an envelope or a revision. Each
 * operation has a sync and an async twin that follow the same steps. Deletion reads revision
 * metadata untracked, checks each requested version, gathers attachment ids through
 * GetChunkedAttachments, marks key-only stubs for removal and saves once, then reports per
 * version. The overwrite methods load tracked rows, change the stamps, keep the active revision in
 * step with the envelope, and in the TrySaveChanges callback detach those entries and log changes
 * on _cacheScope.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.EntityFrameworkCore;

using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using NewLife.Log;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    partial class StorageSession : IStorageSession
    {
        #region Overwrite

        /// <summary>
        /// Returns an empty list rather than per-version reports when the version set is null or
        /// empty, when the entity has no revisions, or when no requested version passes the checks.
        /// Otherwise every requested version gets one report, in the set's enumeration order, and
        /// all removals are committed by a single TrySaveChanges call.
        /// </summary>
        private IReadOnlyList<IRevisionDeletionReport> _DeleteMulitpleRevisions<TEntity>(string entityId, HashSet<int> targetVersions, bool ignoreWrongVersions)
        {
            List<IRevisionDeletionReport> reports = new List<IRevisionDeletionReport>();

            if (targetVersions == null || !targetVersions.Any())
            {
                return reports;
            }

            // Only Id, Version and AttachmentId are projected, and nothing is tracked, so the
            // later removals work from key-only stub entities instead of loaded rows.
            var revInfo = _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId).
                Select(r => new { r.Id, r.Version, r.AttachmentId }).ToList();

            if (!revInfo.Any())
            {
                return reports;
            }

            // The highest stored version counts as the latest and can never be deleted; with
            // revisions 1, 2 and 3 the latest is 3.
            var latestVersion = revInfo.Max(r => r.Version);

            // Each requested version is checked on its own so one bad version only refuses that
            // entry. A version is refused when it does not exist or when it is the latest revision.
            List<(int ver, dynamic rev, StorageException error)> verification = targetVersions.Select<int, (int, dynamic, StorageException)>(targetVersion =>
            {
                // The projection is an anonymous reference type, so a version with no stored
                // revision yields null here.
                var rev = revInfo.FirstOrDefault(r => r.Version == targetVersion);
                if (rev == null)
                {
                    return (targetVersion, null, new RevisionNotFoundException<TEntity>(entityId, targetVersion));
                }

                // Tracing revisions 1 to 3 with a request for {1, 3, 9}: 9 fails the lookup as not
                // found, 3 is refused as the latest, and only 1 goes on to deletion.
                if (targetVersion == latestVersion)
                {
                    return (targetVersion, null, new StorageInternalException($"Invalid target version '{targetVersion}'."));
                }


                // The revision is carried as dynamic, so Id and AttachmentId are read at run time
                // in the deletion steps below.
                return (targetVersion, rev, null);
            }).ToList();

            // Refused versions drop out here but stay in verification, so they still appear as
            // failed entries in the returned reports.
            var validTargetRevs = verification.Where(t => t.error == null).Select(t => t.rev).ToList();
            if (!validTargetRevs.Any())
            {
                return reports;
            }

            // Delete existing revisions
            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            // Null attachment ids and ids equal to the entity id are skipped, and Distinct keeps
            // one entry when several deleted revisions share an attachment; the cast to string is
            // needed because rev is dynamic.
            var primaryAttachments = validTargetRevs.Where(r => r.AttachmentId != null).Where(t => t.AttachmentId != entityId).Select(r => (string)r.AttachmentId).Distinct().ToList();
            HashSet<string> attachments = new();
            if (primaryAttachments.Any())
            {
                // The plugin attachment set is viewed as IQueryable<AttachmentStore> so
                // GetChunkedAttachments can expand the primary ids; the HashSet keeps each yielded
                // id once, so no attachment is removed twice.
                var set = GetDbSet(attachmentType);
                var chunked = GetChunkedAttachments(set as IQueryable<AttachmentStore>, primaryAttachments);
                foreach (var chunk in chunked)
                {
                    attachments.Add(chunk);
                }
            }

            foreach (var rev in validTargetRevs)
            {
                // A stub with only the key set is enough for Remove, which attaches it in the
                // Deleted state so the row is deleted by key without being loaded.
                Revision<TEntity> target = new Revision<TEntity>() { Id = rev.Id };
                _dbContext.Remove(target);
            }

            // Delete attachments (if any)
            if (attachments.Any())
            {
                // The plugin attachment entity is built through the first non-public instance
                // constructor, passed an AttachmentStore holding only the id; this requires such a
                // constructor to exist and to accept that single argument.
                ConstructorInfo privCtor = attachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var attachmentId in attachments)
                {
                    var attach = new AttachmentStore() { Id = attachmentId };
                    var target = privCtor.Invoke(new object[] { attach });
                    _dbContext.Remove(target);
                }
            }

            // Revision and attachment removals are committed together in one save, with an empty
            // callback since no loaded entries remain tracked.
            TrySaveChanges(() => { });

            // Generate deletion report
            return verification.Select(r => new RevisionDeletionReport() { Succeeded = r.error == null, Version = r.ver, Exception = r.error }).ToList();
        }

        /// <summary>
        /// Awaiting twin of _DeleteMulitpleRevisions with the same checks, empty-list cases, report
        /// order and single save; only the revision query and the save are asynchronous.
        /// </summary>
        private async Task<IReadOnlyList<IRevisionDeletionReport>> _DeleteMulitpleRevisionsAsync<TEntity>(string entityId, HashSet<int> targetVersions, bool ignoreWrongVersion)
        {
            List<IRevisionDeletionReport> reports = new List<IRevisionDeletionReport>();

            if (targetVersions == null || !targetVersions.Any())
            {
                return reports;
            }

            // Untracked projection of Id, Version and AttachmentId, read asynchronously; the
            // highest Version found is treated as the undeletable latest.
            var revInfo = await _dbContext.Set<Revision<TEntity>>().AsNoTracking().Where(r => r.RefId == entityId).
                Select(r => new { r.Id, r.Version, r.AttachmentId }).ToListAsync();

            if (!revInfo.Any())
            {
                return reports;
            }

            var latestVersion = revInfo.Max(r => r.Version);

            List<(int ver, dynamic rev, StorageException error)> verification = targetVersions.Select<int, (int, dynamic, StorageException)>(targetVersion =>
            {
                var rev = revInfo.FirstOrDefault(r => r.Version == targetVersion);
                if (rev == null)
                {
                    return (targetVersion, null, new RevisionNotFoundException<TEntity>(entityId, targetVersion));
                }

                if (targetVersion == latestVersion)
                {
                    return (targetVersion, null, new StorageInternalException($"Invalid target version '{targetVersion}'."));
                }

                return (targetVersion, rev, null);
            }).ToList();

            var validTargetRevs = verification.Where(t => t.error == null).Select(t => t.rev).ToList();
            if (!validTargetRevs.Any())
            {
                return reports;
            }

            // Delete existing revisions
            var attachmentType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
            var primaryAttachments = validTargetRevs.Where(r => r.AttachmentId != null).Where(t => t.AttachmentId != entityId).Select(r => (string)r.AttachmentId).Distinct().ToList();
            HashSet<string> attachments = new();
            if (primaryAttachments.Any())
            {
                var set = GetDbSet(attachmentType);
                var chunked = GetChunkedAttachments(set as IQueryable<AttachmentStore>, primaryAttachments);
                foreach (var chunk in chunked)
                {
                    attachments.Add(chunk);
                }
            }

            foreach (var rev in validTargetRevs)
            {
                Revision<TEntity> target = new Revision<TEntity>() { Id = rev.Id };
                _dbContext.Remove(target);
            }

            // Delete attachments (if any)
            if (attachments.Any())
            {
                ConstructorInfo privCtor = attachmentType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var attachmentId in attachments)
                {
                    var attach = new AttachmentStore() { Id = attachmentId };
                    var target = privCtor.Invoke(new object[] { attach });
                    _dbContext.Remove(target);
                }
            }

            // One awaited save commits every revision and attachment removal queued above.
            await TrySaveChangesAsync(() => { });

            // Generate deletion report
            return verification.Select(r => new RevisionDeletionReport() { Succeeded = r.error == null, Version = r.ver, Exception = r.error }).ToList();
        }

        /// <summary>
        /// Only a super user may rewrite creation stamps, and the input checks run before anything
        /// is loaded. The envelope is loaded tracked without ACL checks; for versioned types the
        /// revision matching the envelope's current version gets the same stamps so both agree.
        /// </summary>
        void ILowLevelStorage.OverwriteCreated<TEntity>(Envelope<TEntity> envelope, string createdBy, DateTime created)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureUserIdIsNotEmpty(createdBy);

            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }

            var env = _GetTrackedEnvelopeNoAclChecking<TEntity>(envelope.Id, false);
            env.CreatedBy = createdBy;
            env.Created = created;

            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                // The revision whose version equals the envelope's version is the active one; if
                // it is missing for a versioned type, an internal error is thrown before anything
                // is saved.
                var lastRev = _dbContext.Set<Revision<TEntity>>().FirstOrDefault(r => r.RefId == env.Id && r.Version == env.Version);
                if (lastRev == null)
                {
                    throw new StorageInternalException("Unexpected internal error.");
                }

                lastRev.CreatedBy = createdBy;
                lastRev.Created = created;

                // The callback detaches the envelope, the revision and both Value references so
                // this context stops tracking them, and logs entity and ACL changes for the
                // envelope id when a cache scope is present.
                TrySaveChanges(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _dbContext.Entry(lastRev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(lastRev).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(envelope.Id);
                    _cacheScope?.LogAclChanges(envelope.Id);
                });
            }
            else
            {
                // Unversioned types have no revision row, so only the envelope and its Value are
                // detached.
                TrySaveChanges(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(envelope.Id);
                    _cacheScope?.LogAclChanges(envelope.Id);
                });
            }
        }

        /// <summary>
        /// Awaiting twin of the envelope OverwriteCreated: same super-user check, same revision
        /// sync for versioned types, same detaching and cache logging.
        /// </summary>
        async Task ILowLevelStorage.OverwriteCreatedAsync<TEntity>(Envelope<TEntity> envelope, string createdBy, DateTime created)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureUserIdIsNotEmpty(createdBy);

            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }

            var env = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(envelope.Id, false);
            env.CreatedBy = createdBy;
            env.Created = created;

            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                // A missing active revision is treated as an internal inconsistency, as in the
                // sync path.
                var lastRev = await _dbContext.Set<Revision<TEntity>>().FirstOrDefaultAsync(r => r.RefId == env.Id && r.Version == env.Version);
                if (lastRev == null)
                {
                    throw new StorageInternalException("Unexpected internal error.");
                }

                lastRev.CreatedBy = createdBy;
                lastRev.Created = created;

                await TrySaveChangesAsync(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _dbContext.Entry(lastRev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(lastRev).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(envelope.Id);
                    _cacheScope?.LogAclChanges(envelope.Id);
                });
            }
            else
            {
                await TrySaveChangesAsync(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(envelope.Id);
                    _cacheScope?.LogAclChanges(envelope.Id);
                });
            }
        }

        /// <summary>
        /// Rewrites creation stamps on one stored revision and requires revisions to be enabled for
        /// the type. The envelope is changed only when that revision is the current one.
        /// </summary>
        void ILowLevelStorage.OverwriteCreated<TEntity>(Revision<TEntity> revision, string createdBy, DateTime created)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureUserIdIsNotEmpty(createdBy);
            _EnsureRevisionIsEnabled<TEntity>();

            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }

            // Item2 of the untracked lookup is compared with the revision's version below, acting
            // as the entity's current version.
            var latestVersion = _GetNoTrackingEntityVersionAndCreatedBy<TEntity>(revision.RefId).Item2;

            var rev = _dbContext.Set<Revision<TEntity>>().FirstOrDefault(r => r.RefId == revision.RefId && r.Version == revision.Version);
            // Unlike the envelope path, a missing revision here is reported as
            // RevisionNotFoundException, because the caller named the version.
            if (rev == null)
            {
                throw new RevisionNotFoundException<TEntity>(revision.RefId, revision.Version);
            }

            rev.CreatedBy = createdBy;
            rev.Created = created;

            // If the latest version is 5, editing revision 5 updates both revision and envelope,
            // while editing revision 3 updates only the revision.
            if (latestVersion == revision.Version)
            {
                // We only synchronize revision._CT if its version is now active
                var env = _GetTrackedEnvelopeNoAclChecking<TEntity>(revision.RefId, false);
                env.CreatedBy = createdBy;
                env.Created = created;

                TrySaveChanges(() =>
                {
                    _dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(rev).State = EntityState.Detached;
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(env.Id);
                    _cacheScope?.LogAclChanges(env.Id);
                });
            }
            else
            {
                // Only the revision is tracked in this branch, so only it and its Value are
                // detached; cache logging uses RefId because no envelope was loaded.
                TrySaveChanges(() =>
                {
                    _dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(rev).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(revision.RefId);
                    _cacheScope?.LogAclChanges(revision.RefId);
                });
            }
        }

        /// <summary>
        /// Awaiting twin of the revision OverwriteCreated, with the same revision-enabled and
        /// super-user checks and the same choice of whether to touch the envelope.
        /// </summary>
        async Task ILowLevelStorage.OverwriteCreatedAsync<TEntity>(Revision<TEntity> revision, string createdBy, DateTime created)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureUserIdIsNotEmpty(createdBy);
            _EnsureRevisionIsEnabled<TEntity>();

            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }

            var latestVersion = (await _GetNoTrackingEntityVersionAndCreatedByAsync<TEntity>(revision.RefId)).Item2;

            var rev = await _dbContext.Set<Revision<TEntity>>().FirstOrDefaultAsync(r => r.RefId == revision.RefId && r.Version == revision.Version);
            if (rev == null)
            {
                throw new RevisionNotFoundException<TEntity>(revision.RefId, revision.Version);
            }

            rev.CreatedBy = createdBy;
            rev.Created = created;

            // The envelope is loaded and stamped only when the edited revision holds the current
            // version, as in the sync path.
            if (latestVersion == revision.Version)
            {
                // We only synchronize revision._CT if its version is now active
                var env = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(revision.RefId, false);
                env.CreatedBy = createdBy;
                env.Created = created;

                await TrySaveChangesAsync(() =>
                {
                    _dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(rev).State = EntityState.Detached;
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(env.Id);
                    _cacheScope?.LogAclChanges(env.Id);
                });
            }
            else
            {
                await TrySaveChangesAsync(() =>
                {
                    _dbContext.Entry(rev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(rev).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(revision.RefId);
                    _cacheScope?.LogAclChanges(revision.RefId);
                });
            }
        }

        /// <summary>
        /// Same flow as the envelope OverwriteCreated, but it writes modification stamps, and the
        /// cache scope logs only entity changes, not ACL changes.
        /// </summary>
        void ILowLevelStorage.OverwriteModified<TEntity>(Envelope<TEntity> envelope, string modifiedBy, DateTime modified)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureUserIdIsNotEmpty(modifiedBy);

            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }

            var env = _GetTrackedEnvelopeNoAclChecking<TEntity>(envelope.Id, false);
            env.ModifiedBy = modifiedBy;
            env.Modified = modified;

            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                // Synchronize the revision._CT of the current active version
                var lastRev = _dbContext.Set<Revision<TEntity>>().FirstOrDefault(r => r.RefId == env.Id && r.Version == env.Version);
                // For a versioned type, a missing revision at the envelope's version is treated as
                // an internal inconsistency, and nothing is saved.
                if (lastRev == null)
                {
                    throw new StorageInternalException("Unexpected internal error.");
                }

                lastRev.ModifiedBy = modifiedBy;
                lastRev.Modified = modified;

                TrySaveChanges(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _dbContext.Entry(lastRev).Reference(nameof(Revision<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(lastRev).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(env.Id);
                });
            }
            else
            {
                // Unversioned types keep the stamps only on the envelope, so only it and its Value
                // are detached after the save.
                TrySaveChanges(() =>
                {
                    _dbContext.Entry(env).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(env).State = EntityState.Detached;
                    _cacheScope?.LogEntityChanges(env.Id);
                });
            }
        }
        #endregion
    }
}
