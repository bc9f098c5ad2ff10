/*
 * Saves in-place updates to stored envelopes and turns row ACL records into role-to-operation
 * permission maps for the storage session. Each update method stamps the modification time and
 * user, runs the updating trigger, and saves through the shared `_dbContext`. On a
 * `DbUpdateException` it refreshes the original values from the database and retries. It then
 * detaches the tracked entities, logs the change to `_cacheScope`, and runs the updated trigger
 * only after a successful save. The ACL helpers group ACL rows by entity id and creator and always
 * leave the creator's role with a full grant unless an ACL row for that role already sets it.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Full grant given to the creator role, and to "Everyone" in the OnlyCreator helpers:
        /// every flag that ProcessRowAcl_Custom can set from an ACL row.
        /// </summary>
        private const Operations FullRowAclOperations = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

        /// <summary>
        /// Rewrites the envelope and the revision row that matches its current version, without
        /// adding a new revision. When silentUpdate is true, the stored Modified and ModifiedBy
        /// values are written back unchanged instead of now and the current user.
        /// </summary>
        private async Task<Envelope<TEntity>> _UpdateImpl_KeepVersionAsync<TEntity>(
            TEntity model,
            Envelope<TEntity> envelope,
            string updateComment,
            string attachmentId,
            bool modelChanging,
            bool attachmentChanging,
            bool silentUpdate = false)
        {
            var time = silentUpdate ? envelope.Modified : DateTime.Now;
            var modifiedBy = silentUpdate ? envelope.ModifiedBy : CurrentUser.Key;

            // The revision is loaded before any field is set, so a missing revision throws here,
            // outside the try, and is not wrapped in DatabaseAccessException.
            var revEnv = await _dbContext.Set<Revision<TEntity>>().Where(r => r.RefId == envelope.Id && r.Version == envelope.Version).FirstOrDefaultAsync();
            if (revEnv == null) throw new RevisionNotFoundException<TEntity>(envelope.Id, envelope.Version);

            envelope.Modified = time;
            envelope.ModifiedBy = modifiedBy;
            if (modelChanging) envelope.Value = model;
            // With attachmentChanging true, both null and an empty id clear the attachment to
            // null.
            if (attachmentChanging) envelope.AttachmentId = attachmentId == string.Empty ? null : attachmentId;

            // The trigger runs before the revision copy below, so any change it makes to
            // envelope.Value also reaches the revision.
            _triggerService.OnUpdatingEnvelope(this, envelope);

            // Copies the tracked Value entity's current property values into a new object, so the
            // revision gets its own instance rather than sharing the envelope's tracked one.
            if (modelChanging) revEnv.Value = (TEntity)_dbContext.Entry(envelope).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.CurrentValues.Clone().ToObject();
            if (attachmentChanging) revEnv.AttachmentId = envelope.AttachmentId;
            revEnv.Modified = time;
            revEnv.ModifiedBy = modifiedBy;
            if (updateComment != null) revEnv.Comment = updateComment;

            try
            {
                TryBeginTransaction();

                // The counter starts at 1 and a failure rethrows once it exceeds 5, so a save is
                // tried at most six times (counts 1 to 6) before giving up.
                var maxRetryCount = 1;
                while (true)
                {
                    try
                    {
                        await _dbContext.SaveChangesAsync();
                        break;
                    }
                    catch (DbUpdateException ex)
                    {
                        // Without entries there is no conflicting entity to refresh, so the error
                        // goes straight to the outer catch.
                        if (!ex.Entries.Any())
                        {
                            _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                            throw;
                        }

                        if (maxRetryCount > 5) throw;
                        // Throws InvalidOperationException if the envelope is not among the failed
                        // entries; the outer catch wraps that as well.
                        var entry = ex.Entries.First(e => e.Entity == envelope);
                        var expectedVersion = envelope.Version;
                        // Reads the version now stored in the database, for example 8 when this
                        // session expected 7.
                        var actualVersion = (await entry.GetDatabaseValuesAsync()).GetValue<int>(VERSION_PROP_NAME);
                        _logger.LogWarning($"LatestVersion of entity {envelope.Id} is modified in another operation. Expected:{expectedVersion}, Actual:{actualVersion}");
                        // When only the attachment or metadata changes, every non-key Value
                        // property is marked modified, so the next save writes the whole in-memory
                        // value.
                        if (!modelChanging)
                        {
                            foreach (var p in entry.Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.Properties
                                .Where(p => !p.Metadata.IsKey()))
                            {
                                p.IsModified = true;
                            }
                        }

                        // Setting the original version to the database value lets the retried save
                        // match the current row, e.g. original 7 becomes 8.
                        entry.OriginalValues.SetValues(new Dictionary<string, object> { { VERSION_PROP_NAME, actualVersion } });
                        envelope.Version = actualVersion;

                        // The stale revision and its Value are detached before the revision for
                        // the new version is loaded, so the context does not track two revisions
                        // at once.
                        _dbContext.Entry(revEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                        _dbContext.Entry(revEnv).State = EntityState.Detached;
                        revEnv = await _dbContext.Set<Revision<TEntity>>().Where(r => r.RefId == envelope.Id && r.Version == envelope.Version).FirstOrDefaultAsync();
                        // This throw happens inside the try, so here it reaches the caller as
                        // DatabaseAccessException.
                        if (revEnv == null) throw new RevisionNotFoundException<TEntity>(envelope.Id, envelope.Version);
                        revEnv.Modified = time;
                        revEnv.ModifiedBy = modifiedBy;
                        if (updateComment != null) revEnv.Comment = updateComment;
                        // Taken from the failed entry's Value, which still holds this session's
                        // values, not the database copy.
                        if (modelChanging) revEnv.Value = (TEntity)entry.Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.CurrentValues.Clone().ToObject();
                        if (attachmentChanging) revEnv.AttachmentId = attachmentId == string.Empty ? null : attachmentId;

                        ++maxRetryCount;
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
                _dbContext.Entry(envelope).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                _dbContext.Entry(revEnv).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(revEnv).State = EntityState.Detached;
                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            // Only reached after a successful save, because every failure has already thrown.
            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }

        /// <summary>
        /// Synchronous update for entities without revisions. Each conflict reapplies the caller's
        /// model, attachment and stamps onto the refreshed entry, so this session's values are the
        /// ones saved.
        /// </summary>
        private Envelope<TEntity> _UpdateImpl_NoVersioning<TEntity>(
            TEntity model,
            Envelope<TEntity> envelope,
            string attachmentId,
            bool modelChanging,
            bool attachmentChanging,
            bool silentUpdate = false)
        {
            var time = silentUpdate ? envelope.Modified : DateTime.Now;
            var modifiedBy = silentUpdate ? envelope.ModifiedBy : CurrentUser.Key;

            if (modelChanging) envelope.Value = model;
            if (attachmentChanging) envelope.AttachmentId = attachmentId == string.Empty ? null : attachmentId;
            envelope.Modified = time;
            envelope.ModifiedBy = modifiedBy;
            // The trigger runs once, before the first save. A retry reapplies model and attachment
            // but does not call it again.
            _triggerService.OnUpdatingEnvelope(this, envelope);

            try
            {
                TryBeginTransaction();
                var maxRetryCount = 1;
                while (true)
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

                        // Same limit as the versioned update: at most six save attempts.
                        if (maxRetryCount > 5) throw;
                        _logger.LogWarning($"Operating non-versioning entity {envelope.Id} is modified in another operation.");
                        var entry = ex.Entries.First(e => e.Entity == envelope);
                        // Replaces every original value with the database row, so the next save
                        // compares against the other operation's data.
                        entry.OriginalValues.SetValues(entry.GetDatabaseValues());
                        // Reassigning the fields after the refresh keeps this session's values as
                        // the ones written.
                        if (modelChanging) envelope.Value = model;
                        if (attachmentChanging) envelope.AttachmentId = attachmentId == string.Empty ? null : attachmentId;
                        envelope.Modified = time;
                        envelope.ModifiedBy = modifiedBy;
                        ++maxRetryCount;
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
                // Detaches the envelope and its Value whether the save succeeded or not.
                _dbContext.Entry(envelope).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }

        /// <summary>
        /// Async form of _UpdateImpl_NoVersioning with the same steps, retry limit and cleanup,
        /// using the async save and database read.
        /// </summary>
        private async Task<Envelope<TEntity>> _UpdateImpl_NoVersioningAsync<TEntity>(
            TEntity model,
            Envelope<TEntity> envelope,
            string attachmentId,
            bool modelChanging,
            bool attachmentChanging,
            bool silentUpdate = false)
        {
            var time = silentUpdate ? envelope.Modified : DateTime.Now;
            var modifiedBy = silentUpdate ? envelope.ModifiedBy : CurrentUser.Key;

            if (modelChanging) envelope.Value = model;
            if (attachmentChanging) envelope.AttachmentId = attachmentId == string.Empty ? null : attachmentId;
            envelope.Modified = time;
            envelope.ModifiedBy = modifiedBy;
            _triggerService.OnUpdatingEnvelope(this, envelope);

            try
            {
                TryBeginTransaction();
                var maxRetryCount = 1;
                while (true)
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

                        if (maxRetryCount > 5) throw;
                        _logger.LogWarning($"Operating non-versioning entity {envelope.Id} is modified in another operation.");
                        var entry = ex.Entries.First(e => e.Entity == envelope);
                        // Awaits the database read before overwriting the original values.
                        entry.OriginalValues.SetValues(await entry.GetDatabaseValuesAsync());
                        if (modelChanging) envelope.Value = model;
                        if (attachmentChanging) envelope.AttachmentId = attachmentId == string.Empty ? null : attachmentId;
                        envelope.Modified = time;
                        envelope.ModifiedBy = modifiedBy;
                        ++maxRetryCount;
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
                _dbContext.Entry(envelope).Reference(nameof(Envelope<TEntity>.Value)).TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                // Reports the change to the cache scope even when the save threw.
                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }
        /// <summary>
        /// Plain settable holder for one revision's deletion outcome: the version, whether it
        /// succeeded, and the exception if any.
        /// </summary>
        private class RevisionDeletionReport : IRevisionDeletionReport
        {
            public int Version { get; set; }
            public bool Succeeded { get; set; }
            public StorageException Exception { get; set; }
            public RevisionDeletionReport() { }
        }

        /// <summary>
        /// Grants "Everyone" and the creator's role the full operation set. For a creator "u1" the
        /// result has two keys, "Everyone" and the role that _MakeUserRole builds from "u1".
        /// </summary>
        private IReadOnlyDictionary<string, Operations> ProcessRowAcl_OnlyCreator<TEntity>((string Id, string CreatedBy) tup)
        {
            return (new[] { "Everyone", _MakeUserRole(tup.CreatedBy) })
                .ToDictionary(r => r, r => FullRowAclOperations);
        }

        /// <summary>
        /// Builds the permission map for one entity from its ACL rows, where the group key is the
        /// entity id and creator. Elements with a null acl are dropped first.
        /// </summary>
        private IReadOnlyDictionary<string, Operations> ProcessRowAcl_Custom<TEntity>(IGrouping<(string Id, string CreatedBy), (string Id, string CreatedBy, RowAcl<TEntity> acl)> g)
        {
            var lst = g.Where(gg => gg.acl != null).Select(gg => gg.acl).ToList();
            // If no ACL rows remain, only the creator's role gets access, with the full set;
            // "Everyone" is not added here.
            if (!lst.Any())
            {
                return (new[] { _MakeUserRole(g.Key.CreatedBy) }).ToDictionary(r => r, r => FullRowAclOperations);
            }

            // Keyed by role. ToDictionary throws ArgumentException if two rows name the same role.
            var rs = lst.ToDictionary(a => a.Role, a =>
            {
                var op = Operations.None;
                // Each flag counts only when it equals exactly 1; any other value leaves that
                // operation out.
                if (a.Read == 1)
                    op |= Operations.Read;
                if (a.Update == 1)
                    op |= Operations.Update;
                if (a.Delete == 1)
                    op |= Operations.Delete;
                if (a.ChangePermission == 1)
                    op |= Operations.ChangePermission;
                if (a.Execute == 1)
                    op |= Operations.Execute;
                // Optionally lets one chosen operation imply Read. For example, with the
                // alternative set to Update, a row with Update=1 and Read=0 gives Read|Update. Any
                // other alternative value adds nothing.
                if(_shouldCheckAltReadPermission)
                {
                    switch (_useAlternativeReadPermission)
                    {
                        case Operations.Update:
                            if ((op & Operations.Update) != Operations.Update) break;
                            op |= Operations.Read;
                            break;
                        case Operations.Delete:
                            if ((op & Operations.Delete) != Operations.Delete) break;
                            op |= Operations.Read;
                            break;
                        case Operations.Execute:
                            if ((op & Operations.Execute) != Operations.Execute) break;
                            op |= Operations.Read;
                            break;
                        case Operations.ChangePermission:
                            if ((op & Operations.ChangePermission) != Operations.ChangePermission) break;
                            op |= Operations.Read;
                            break;
                    }
                }
                return op;
            });
            // The creator role is filled in only when absent, so an ACL row for that role keeps
            // its own, possibly smaller, set.
            foreach (var key in new[] { _MakeUserRole(g.Key.CreatedBy) })
            {
                if (!rs.ContainsKey(key)) rs[key] = FullRowAclOperations;
            }

            return rs;
        }

        /// <summary>
        /// Minimal IUser holding only the given creator id as Key and an empty Roles array;
        /// FriendlyName, Email and ExtendedInfo stay null.
        /// </summary>
        private class TempUser : IUser
        {
            public string Key { get; set; }
            public string FriendlyName { get; set; }
            public string Email { get; set; }
            public string[] Roles { get; set; }
            public IReadOnlyDictionary<string, object> ExtendedInfo { get; set; }
            public TempUser(string createdBy)
            {
                Key = createdBy;
                Roles = new string[0];
            }
        }


        /// <summary>
        /// Returns the same map as ProcessRowAcl_OnlyCreator: the full set for "Everyone" and for
        /// the creator's role.
        /// </summary>
        private IReadOnlyDictionary<string, Operations> ProcessRowAcl_OnlyCreator_10282021<TEntity>((string Id, string CreatedBy) tup)
        {
            return (new[] { "Everyone", _MakeUserRole(tup.CreatedBy) })
                .ToDictionary(r => r, r => FullRowAclOperations);
        }

        /// <summary>
        /// Same steps and result as ProcessRowAcl_Custom: flags equal to 1, the optional implied
        /// Read, and the creator role filled in with the full set only when missing.
        /// </summary>
        private IReadOnlyDictionary<string, Operations> ProcessRowAcl_Custom_10282021<TEntity>(IGrouping<(string Id, string CreatedBy), (string Id, string CreatedBy, RowAcl<TEntity> acl)> g)
        {
            var lst = g.Where(gg => gg.acl != null).Select(gg => gg.acl).ToList();
            // An entity whose rows all have a null acl gets only the creator role with the full
            // set.
            if (!lst.Any())
            {
                return (new[] { _MakeUserRole(g.Key.CreatedBy) }).ToDictionary(r => r, r => FullRowAclOperations);
            }

            var rs = lst.ToDictionary(a => a.Role, a =>
            {
                var op = Operations.None;
                if (a.Read == 1)
                    op |= Operations.Read;
                if (a.Update == 1)
                    op |= Operations.Update;
                if (a.Delete == 1)
                    op |= Operations.Delete;
                if (a.ChangePermission == 1)
                    op |= Operations.ChangePermission;
                if (a.Execute == 1)
                    op |= Operations.Execute;
                // The implied Read follows the same switch as ProcessRowAcl_Custom.
                if (_shouldCheckAltReadPermission)
                {
                    switch (_useAlternativeReadPermission)
                    {
                        case Operations.Update:
                            if ((op & Operations.Update) != Operations.Update) break;
                            op |= Operations.Read;
                            break;
                        case Operations.Delete:
                            if ((op & Operations.Delete) != Operations.Delete) break;
                            op |= Operations.Read;
                            break;
                        case Operations.Execute:
                            if ((op & Operations.Execute) != Operations.Execute) break;
                            op |= Operations.Read;
                            break;
                        case Operations.ChangePermission:
                            if ((op & Operations.ChangePermission) != Operations.ChangePermission) break;
                            op |= Operations.Read;
                            break;
                    }
                }
                return op;
            });
            // A creator role already present from an ACL row is left as that row set it.
            foreach (var key in new[] { _MakeUserRole(g.Key.CreatedBy) })
            {
                if (!rs.ContainsKey(key)) rs[key] = FullRowAclOperations;
            }

            return rs;
        }
    }
}
