/*
 * Applies a caller's new entity value, and optionally a new attachment, to an entity already in
 * the store, then saves it through the session's Entity Framework context. Update and UpdateAsync
 * run their checks in a fixed order: entity type, collection permission, attachment, loading the
 * tracked envelope, then the row ACL. They then choose one of three paths: add a new revision with
 * a higher version, rewrite the current revision in place, or the non-versioned path. Both
 * versioned paths save inside a retry loop. When a DbUpdateException occurs, the loop sets the
 * tracked original Version to the database value and saves again. When the loop ends, whether it
 * succeeded or failed, the entries are detached and the change is logged to the cache scope.
 * Triggers fire before saving and again after a successful save.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IExtendedStorageSession10282021
    {
        #region Update

        public Envelope<TEntity> Update<TEntity>(Envelope<TEntity> envelope, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            // The model is always treated as changed here, so the !modelChanging branches in the
            // implementations below never run from these two entry points.
            var modelChanging = true;
            // A null attachmentId leaves the attachment alone. An empty string means the
            // attachment is cleared, so it is validated as null and later stored as null.
            var attachmentChanging = attachmentId != null;

            // Check: Collection Permission
            _EnsureCollectionPermission<TEntity>(Operations.Update);

            // Check: Attachment valid
            if(attachmentChanging)
            {
                Attachment_Valid<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            }

            // The envelope is loaded without an ACL check because the row ACL is checked on the
            // next line against this same tracked instance.
            var trackedEnvelope = _GetTrackedEnvelopeNoAclChecking<TEntity>(envelope.Id, false);

            // Check: Acl on entity Row
            _EnsureEntityRowAcl<TEntity>(trackedEnvelope, Operations.Update);

            // Only Value is taken from the caller's envelope. Version, AttachmentId and the audit
            // fields all come from the tracked envelope loaded above, so stale values in the
            // argument are ignored.
            var model = envelope.Value;
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var updatePolicy = _versionUpdatePolicy.GetVersionUpdatePolicy(trackedEnvelope);

                // Always keep version if policy is DontCreate, otherwise consider the param.
                if (updatePolicy == VersionUpdateOptions.AlwaysKeepVersion)
                {
                    return _UpdateImpl_KeepVersion(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                }
                else
                {
                    if (increaseRevisionNo)
                    {
                        return _UpdateImpl_IncreaseVersion(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                    }
                    else
                    {
                        return _UpdateImpl_KeepVersion(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                    }
                }
            }
            else
            {
                // The non-versioned path takes neither updateComment nor increaseRevisionNo, so
                // both are dropped for such entities.
                return _UpdateImpl_NoVersioning<TEntity>(model, trackedEnvelope, attachmentId, modelChanging, attachmentChanging);
            }
        }

        /// <summary>
        /// Asynchronous twin of Update with the same order of checks and the same choice of path.
        /// Only the permission, attachment, loading and ACL calls are awaited.
        /// </summary>
        public async Task<Envelope<TEntity>> UpdateAsync<TEntity>(Envelope<TEntity> envelope, string attachmentId = null, string updateComment = null, bool increaseRevisionNo = true)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            var modelChanging = true;
            var attachmentChanging = attachmentId != null;

            // Check: Collection Permission
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Update);

            // Check: Attachment valid
            if (attachmentChanging)
            {
                await Attachment_ValidAsync<TEntity>(attachmentId == string.Empty ? null : attachmentId);
            }

            var trackedEnvelope = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(envelope.Id, false);

            // Check: Acl on entity Row
            await _EnsureEntityRowAclAsync<TEntity>(trackedEnvelope, Operations.Update);

            var model = envelope.Value;
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                var updatePolicy = _versionUpdatePolicy.GetVersionUpdatePolicy(trackedEnvelope);
                
                // Always keep version if policy is DontCreate, otherwise consider the param.
                if(updatePolicy == VersionUpdateOptions.AlwaysKeepVersion)
                {
                    return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                }
                else
                {
                    if (increaseRevisionNo)
                    {
                        return await _UpdateImpl_IncreaseVersionAsync(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                    }
                    else
                    {
                        return await _UpdateImpl_KeepVersionAsync(model, trackedEnvelope, updateComment, attachmentId, modelChanging, attachmentChanging);
                    }
                }
            }
            else
            {
                return await _UpdateImpl_NoVersioningAsync<TEntity>(model, trackedEnvelope, attachmentId, modelChanging, attachmentChanging);
            }
        }

        /// <summary>
        /// 修改已有实体，并导致版本号 +1 。
        /// </summary>
        /// <param name="silentUpdate">在执行插入多个Revision，修改多个Envelop时。需要将该变量设置为true，使不同的Revision和Envelope保证Created/Modified字段相同。由于Modified是以毫秒为单位，而不同操作的耗时有可能跨进毫秒，但我们无论如何是需要不同表保证属性一致的时候，可以使用该变量。</param>
        private Envelope<TEntity> _UpdateImpl_IncreaseVersion<TEntity>(TEntity model, Envelope<TEntity> envelope, string updateComment, string attachmentId, bool modelChanging, bool attachmentChanging, bool silentUpdate = false)
        {
            DateTime time;
            string user;
            // With silentUpdate, the envelope's existing Modified and ModifiedBy are reused, so
            // the envelope keeps its timestamp and the new revision gets exactly the same one.
            if (!silentUpdate)
            {
                time = DateTime.Now;
                user = CurrentUser.Key;
            }
            else
            {
                time = envelope.Modified;
                user = envelope.ModifiedBy;
            }

            // The version is raised before saving. For example, version 3 becomes 4, and the
            // revision built below records 4. If the save conflicts, the retry loop replaces both
            // numbers.
            envelope.Version = envelope.Version + 1;
            envelope.Modified = time;
            envelope.ModifiedBy = user;
            if (modelChanging)
            {
                envelope.Value = model;
            }
            if (attachmentChanging)
            {
                envelope.AttachmentId = (attachmentId == string.Empty ? null : attachmentId);
            }

            // The updating trigger sees the envelope after its version, audit fields, value and
            // attachment have changed. The revision is built after this call, so any change the
            // trigger makes to Value or AttachmentId is copied into the revision.
            _triggerService.OnUpdatingEnvelope(this, envelope);

            var newRev = new Revision<TEntity>()
            {
                Id = Guid.NewGuid().ToString(),
                RefId = envelope.Id,
                Version = envelope.Version,
                Comment = updateComment,
                Modified = time,
                ModifiedBy = user,
                Created = envelope.Created,
                CreatedBy = envelope.CreatedBy,
                AttachmentId = envelope.AttachmentId
            };
            // The revision gets a separate object built from the current property values of the
            // envelope's tracked Value entry, not the same instance already tracked under the
            // envelope.
            newRev.Value = (TEntity)_dbContext.Entry(envelope).Reference("Value").TargetEntry.CurrentValues.Clone().ToObject();
            _dbContext.Add(newRev);

            try
            {
                TryBeginTransaction();
                // The counter starts at 1, and the loop throws once it passes 5. That allows five
                // retries, so the save can be attempted six times before the error propagates.
                var maxRetryCount = 1;
                retry:
                try
                {
                    _dbContext.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    // Try to update Version only
                    if (ex.Entries.Any() == false)
                    {
                        _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                        throw;
                    }

                    if (maxRetryCount > 5)
                    {
                        throw;
                    }

                    // First throws if the envelope itself is not among the failed entries. That
                    // exception also reaches the outer catch and is wrapped as a
                    // DatabaseAccessException.
                    var entry = ex.Entries.First(e => e.Entity == envelope);
                    var dbValues = entry.GetDatabaseValues();

                    // Worked case: original 3, pending 4, database 5. The original Version is
                    // reset to 5, and the envelope and the revision both become 6, so the new
                    // revision sits above whatever was written in between.
                    var originalVersion = entry.OriginalValues.GetValue<int>(VERSION_PROP_NAME);
                    var latestVersion = dbValues.GetValue<int>(VERSION_PROP_NAME);
                    var pendingVersion = envelope.Version;
                    _logger.LogWarning($"Correcting concurrency conflict on {VERSION_PROP_NAME} of entity {envelope.Id}.\r\n" +
                        $"Original:{originalVersion}->{pendingVersion}, Fixed:{latestVersion}->{latestVersion+1}");

                    // When this call did not replace the model, every non-key property of the
                    // tracked Value is marked modified, so the retried save writes the whole value
                    // held by this session.
                    if (!modelChanging)
                    {
                        foreach (var prop in entry.Reference("Value").TargetEntry.Properties.Where(p => p.Metadata.IsKey() == false))
                        {
                            prop.IsModified = true;
                        }
                    }
                    // Only the Version original value is overwritten. Every other original value
                    // the context tracks stays as it was.
                    entry.OriginalValues.SetValues(new Dictionary<String, Object>
                    {
                        { VERSION_PROP_NAME, latestVersion }
                    });

                    envelope.Version = latestVersion + 1;

                    // The pending revision must carry the corrected number, or it would record the
                    // version that conflicted.
                    newRev.Version = envelope.Version;

                    maxRetryCount++;
                    goto retry;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                // These detaches run after success and after failure alike. The context then stops
                // tracking the envelope, the revision and both Value objects.
                _dbContext.Entry(envelope).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                _dbContext.Entry(newRev).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(newRev).State = EntityState.Detached;

                // The entity's id is logged to the cache scope even when the save failed, because
                // this runs in finally.
                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            // This is reached only when the save succeeded. A failure leaves through the
            // DatabaseAccessException thrown above, so the updated trigger never fires for a
            // failed save.
            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }

        /// <summary>
        /// Asynchronous twin of _UpdateImpl_IncreaseVersion. Adding the revision, saving and
        /// reading the database values are awaited, and the version arithmetic and retry limit are
        /// the same.
        /// </summary>
        private async Task<Envelope<TEntity>> _UpdateImpl_IncreaseVersionAsync<TEntity>(TEntity model, Envelope<TEntity> envelope, string updateComment, string attachmentId, bool modelChanging, bool attachmentChanging, bool silentUpdate = false)
        {
            DateTime time;
            string user;
            if (!silentUpdate)
            {
                time = DateTime.Now;
                user = CurrentUser.Key;
            }
            else
            {
                time = envelope.Modified;
                user = envelope.ModifiedBy;
            }

            envelope.Version = envelope.Version + 1;
            envelope.Modified = time;
            envelope.ModifiedBy = user;
            if (modelChanging)
            {
                envelope.Value = model;
            }
            if (attachmentChanging)
            {
                envelope.AttachmentId = (attachmentId == string.Empty ? null : attachmentId);
            }

            _triggerService.OnUpdatingEnvelope(this, envelope);

            var newRev = new Revision<TEntity>()
            {
                Id = Guid.NewGuid().ToString(),
                RefId = envelope.Id,
                Version = envelope.Version,
                Comment = updateComment,
                Modified = time,
                ModifiedBy = user,
                Created = envelope.Created,
                CreatedBy = envelope.CreatedBy,
                AttachmentId = envelope.AttachmentId
            };
            newRev.Value = (TEntity)_dbContext.Entry(envelope).Reference("Value").TargetEntry.CurrentValues.Clone().ToObject();
            await _dbContext.AddAsync(newRev);

            try
            {
                TryBeginTransaction();
                var maxRetryCount = 1;
                retry:
                try
                {
                    await _dbContext.SaveChangesAsync();
                }
                catch (DbUpdateException ex)
                {
                    // Try to update Version only
                    if (ex.Entries.Any() == false)
                    {
                        _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                        throw;
                    }

                    if (maxRetryCount > 5)
                    {
                        throw;
                    }

                    var entry = ex.Entries.First(e => e.Entity == envelope);
                    var dbValues = await entry.GetDatabaseValuesAsync();

                    var originalVersion = entry.OriginalValues.GetValue<int>(VERSION_PROP_NAME);
                    var latestVersion = dbValues.GetValue<int>(VERSION_PROP_NAME);
                    var pendingVersion = envelope.Version;
                    _logger.LogWarning($"Correcting concurrency conflict on {VERSION_PROP_NAME} of entity {envelope.Id}.\r\n" +
                        $"Original:{originalVersion}->{pendingVersion}, Fixed:{latestVersion}->{latestVersion + 1}");

                    if (!modelChanging)
                    {
                        foreach (var prop in entry.Reference("Value").TargetEntry.Properties.Where(p => p.Metadata.IsKey() == false))
                        {
                            prop.IsModified = true;
                        }
                    }
                    entry.OriginalValues.SetValues(new Dictionary<String, Object>
                    {
                        { VERSION_PROP_NAME, latestVersion }
                    });

                    envelope.Version = latestVersion + 1;

                    newRev.Version = envelope.Version;

                    maxRetryCount++;
                    goto retry;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                _dbContext.Entry(envelope).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                _dbContext.Entry(newRev).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(newRev).State = EntityState.Detached;

                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }

        /// <summary>
        /// 修改已有实体，并不改变任何版本号。
        /// </summary>
        private Envelope<TEntity> _UpdateImpl_KeepVersion<TEntity>(TEntity model, Envelope<TEntity> envelope, string updateComment, string attachmentId, bool modelChanging, bool attachmentChanging, bool silentUpdate = false)
        {
            DateTime time;
            string user;
            if (!silentUpdate)
            {
                time = DateTime.Now;
                user = CurrentUser.Key;
            }
            else
            {
                time = envelope.Modified;
                user = envelope.ModifiedBy;
            }

            // The revision whose version equals the envelope's current version is looked up. A
            // missing one throws here, before the try block, so that exception is not wrapped as a
            // DatabaseAccessException.
            var currRev = _dbContext.Set<Revision<TEntity>>().Where(r => r.RefId == envelope.Id && r.Version == envelope.Version).FirstOrDefault();
            if(currRev==null)
            {
                // 找不到当前版本不可接受，应予以提示
                throw new RevisionNotFoundException<TEntity>(envelope.Id, envelope.Version);
            }

            // Update Envelope
            envelope.Modified = time;
            // Version is not touched on this path. Only the audit fields, the value and the
            // attachment change, on both the envelope and its current revision.
            envelope.ModifiedBy = user;
            if (modelChanging)
            {
                envelope.Value = model;
            }
            if (attachmentChanging)
            {
                envelope.AttachmentId = (attachmentId == string.Empty ? null : attachmentId);
            }

            _triggerService.OnUpdatingEnvelope(this, envelope);

            // Update Revision
            if (modelChanging)
            {
                // When the model changes, the revision again gets a separate copy of the
                // envelope's tracked value and never shares that instance.
                currRev.Value = (TEntity)_dbContext.Entry(envelope).Reference("Value").TargetEntry.CurrentValues.Clone().ToObject();
            }
            if (attachmentChanging)
            {
                currRev.AttachmentId = envelope.AttachmentId;
            }

            currRev.Modified = time;
            currRev.ModifiedBy = user;
            // A null comment keeps the revision's existing comment. The increase path works
            // differently: it always writes updateComment, so there a null comment is stored as
            // null.
            if (updateComment != null)
            {
                currRev.Comment = updateComment;
            }

            try
            {
                TryBeginTransaction();
                var maxRetryCount = 1;
                retry:
                try
                {
                    _dbContext.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    if (ex.Entries.Any() == false)
                    {
                        _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                        throw;
                    }

                    if (maxRetryCount > 5)
                    {
                        throw;
                    }

                    var entry = ex.Entries.First(e => e.Entity == envelope);
                    // On this path the database version is adopted without an increment. For
                    // example, expected 4 and actual 5 leaves the envelope at version 5, and the
                    // revision for version 5 is then rewritten.
                    var expectedVersion = envelope.Version;
                    var actualVersion = entry.GetDatabaseValues().GetValue<int>(VERSION_PROP_NAME);

                    _logger.LogWarning($"LatestVersion of entity {envelope.Id} is modified in another operation. Expected:{expectedVersion}, Actual:{actualVersion}");

                    if (!modelChanging)
                    {
                        foreach (var prop in entry.Reference("Value").TargetEntry.Properties.Where(p => p.Metadata.IsKey() == false))
                        {
                            prop.IsModified = true;
                        }
                    }
                    entry.OriginalValues.SetValues(new Dictionary<String, Object>
                    {
                        { VERSION_PROP_NAME, actualVersion }
                    });
                    envelope.Version = actualVersion;

                    // Clean up
                    _dbContext.Entry(currRev).Reference("Value").TargetEntry.State = EntityState.Detached;
                    // Both the stale revision and its Value are detached, so the query below
                    // builds fresh instances from the database and does not return the ones
                    // already tracked.
                    _dbContext.Entry(currRev).State = EntityState.Detached;

                    // Re-fetch Revision with newest Value
                    currRev = _dbContext.Set<Revision<TEntity>>().Where(r => r.RefId == envelope.Id && r.Version == envelope.Version).FirstOrDefault();
                    // This throw happens inside the try block, so unlike the first lookup it
                    // reaches the caller wrapped as a DatabaseAccessException.
                    if (currRev == null)
                    {
                        // 找不到当前版本不可接受，应予以提示
                        throw new RevisionNotFoundException<TEntity>(envelope.Id, envelope.Version);
                    }

                    // Update Revision
                    currRev.Modified = time;
                    currRev.ModifiedBy = user;
                    if (updateComment != null)
                    {
                        currRev.Comment = updateComment;
                    }

                    if (modelChanging)
                    {
                        // The value is copied from the entry that failed to save, which is the
                        // envelope's entry, so the refetched revision gets this session's current
                        // value.
                        currRev.Value = (TEntity)entry.Reference("Value").TargetEntry.CurrentValues.Clone().ToObject();
                    }
                    if (attachmentChanging)
                    {
                        // The attachment is taken again from the argument, with an empty string
                        // mapped to null, rather than from envelope.AttachmentId.
                        currRev.AttachmentId = (attachmentId == string.Empty ? null : attachmentId);
                    }

                    maxRetryCount++;
                    goto retry;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                _dbContext.Entry(envelope).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;
                // currRev here is whichever revision was loaded last, so after a retry only the
                // refetched revision is detached.
                _dbContext.Entry(currRev).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(currRev).State = EntityState.Detached;

                _cacheScope?.LogEntityChanges(envelope.Id);
            }

            _triggerService.OnUpdatedEnvelope(this, envelope);
            return envelope;
        }
    }
    #endregion
}
