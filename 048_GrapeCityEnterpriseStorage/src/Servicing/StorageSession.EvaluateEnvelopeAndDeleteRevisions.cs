/*
 * Adds three storage operations over the shared `_dbContext` change tracker.
 * `EvaluateEnvelopeAsync` tells whether any envelope of `TEntity` that matches an optional filter
 * is reachable through ACL entries owned by the current user, the user's linked principals, or
 * principals linked to an organization the user is linked to. `_GetTrackedEnvelopeAsync` runs
 * collection and row Update checks, then loads an envelope even if soft-deleted. It undeletes such
 * an envelope and saves with conflict retries, and returns it detached either way.
 * `DeleteRevisionsAsync` removes revisions that carry attachments other than the newest revision's
 * attachment, along with the attachment rows a chunked lookup finds. It then saves once and
 * reports each removed revision.
 */
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Manages storage operations.
    /// </summary>
    internal partial class StorageSession : GrapeCity.Enterprise.Storage.Facade.IStorageSession, System.IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// The first generic parameter is Envelope.Value type while `Operations` field is specified. Caller must ensure the Value(as TEntity here) type and the collection type is corresponding.
        /// </summary>
        /// <param name="operations">`Facade.Operations`; `None` if just filtering. </param>
        /// <param name="filter">Applied filter on `Envelope` (rather than Value of it)</param>
        /// <typeparam name="TEntity">The type of the value of the Envelope.</typeparam>
        /// <returns>Result of filtering (Boolean).</returns>
        public async System.Threading.Tasks.Task<bool> EvaluateEnvelopeAsync<TEntity>(Facade.Operations operations, System.Linq.Expressions.Expression<System.Func<Facade.Envelope<TEntity>,bool>> filter)
            where TEntity : class
        {
            this._EnsureEntityTypeIsValid<TEntity>();
            var isAdministrator=await this._IsScopeAuthorizedAsync<TEntity>(applyFilter:false);
            
            // Joins the current user to every organization whose Id is among the user's linked
            // principals, then to envelopes whose ACL has an owner Sid in the user's linked
            // principals, that organization's linked principals, or the user's own Id. If the user
            // is linked to no organization, the join yields no rows and the result is false. A
            // null filter adds no restriction, and AnyAsync returns true once one row qualifies.
            var isLinked = await (from user in this.GetModelStorageCollectionSourceByOriginType(GrapeCity.Enterprise.Storage.Extension.Acl.LiteralConstants.PrincipalDesignatorType).Value
            where user.Id==this._currentUserId
            from org in this.GetModelStorageCollectionSourceByOriginType(GrapeCity.Enterprise.Storage.Extension.Acl.LiteralConstants.OrganizationDesignatorType).Value
            where user.LinkedPrincipals.Select(p => p.Id).Contains(org.Id)
            from e in this.GetEnvelopeSource<TEntity>()
            where e.AccessControlList.Any(acl =>
                            System.Linq.Enumerable.Concat(user.LinkedPrincipals.Select(p => p.Id), System.Linq.Enumerable.Concat(org.LinkedPrincipals.Select(p => p.Id), new[] { user.Id })).ToList().Contains(acl.OwnerSid)
                        )
            where filter==null ? true : TrustedAs.SelectAs(e, filter)
            select e).AnyAsync();
            return isLinked;
        }

        private async System.Threading.Tasks.Task<Facade.Envelope<TEntity>> _GetTrackedEnvelopeAsync<TEntity>(string id)
            where TEntity : class
        {
            this._EnsureEntityTypeIsValid<TEntity>();
            this._EnsureEntityIdIsNotEmpty(id);

            await this._EnsureCollectionPermissionAsync<TEntity>(Facade.Operations.Update);

            // includeDeleted is true so soft-deleted envelopes are returned here and can be
            // restored below.
            var trackedEnv = await this._GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id, includeDeleted: true);

            // An envelope that is not soft-deleted is returned detached after the row ACL check and
            // without a save, so callers get the same detached shape on both paths.
            if (trackedEnv.IsSoftDeleted != true)
            {
                await this._EnsureEntityRowAclAsync(trackedEnv, Facade.Operations.Update);
                // The Value reference is detached before the envelope, so neither stays tracked by
                // the context after return.
                this._dbContext.Entry(trackedEnv).Reference("Value").TargetEntry.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                this._dbContext.Entry(trackedEnv).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                return await System.Threading.Tasks.Task.FromResult(trackedEnv);
            }

            // The row ACL for soft-deleted envelopes is checked here, after the collection-level
            // Update check above.
            await this._EnsureEntityRowAclAsync(trackedEnv, Facade.Operations.Update);
            // Clearing these three markers is what undeletes the envelope; the save below persists
            // them.
            trackedEnv.IsSoftDeleted = false;
            trackedEnv.DeletedAt = null;
            trackedEnv.DeletedBy = null;

            try
            {
                try
                {
                    this.TryBeginTransaction();
                    // retryth starts at 1 and the guard below rethrows only when it exceeds 5, so
                    // SaveChangesAsync runs at most six times: five failures retry, and the sixth
                    // failure propagates.
                    for(var retryth=1; ; retryth++)
                    {
                        try
                        {
                            await this._dbContext.SaveChangesAsync();
                            break; // No exception, break the circle.
                        }
                        catch(Microsoft.EntityFrameworkCore.DbUpdateException ex)
                        {
                            // An exception with no entries cannot be resolved against a
                            // conflicting row, so it is rethrown at once without retry.
                            if(!ex.Entries.Any())
                            {
                                this._logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                                throw;
                            }
                            
                            if(retryth > 5)
                            {
                                throw;
                            }

                            this._logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");
                            // Refreshing the original values from the database lets the next save
                            // compare against the row's current state. The undelete markers are
                            // then set again in case the refresh touched them. If no entry matches
                            // this envelope, First throws and the outer catch wraps it.
                            var conflict=ex.Entries.First(e=>e.Entity is Facade.Envelope<TEntity> entry && entry.Id==trackedEnv.Id);
                            conflict.OriginalValues.SetValues(conflict.GetDatabaseValues());
                            trackedEnv.IsSoftDeleted = false;
                            trackedEnv.DeletedAt = null;
                            trackedEnv.DeletedBy = null;
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    this._logger.LogError(ex, "SaveChanges failed after max retry count reached.");
                    throw new Facade.Exceptions.DatabaseAccessException(ex);
                }
            }
            finally
            {
                // Runs on success and failure alike, so the envelope and its Value leave the
                // context detached, and the cache scope, when present, records a change for this
                // Id.
                this._dbContext.Entry(trackedEnv).Reference("Value").TargetEntry.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                this._dbContext.Entry(trackedEnv).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                this._cacheScope?.LogEntityChanges(trackedEnv.Id);
            }

            return await System.Threading.Tasks.Task.FromResult(trackedEnv);
        }

        /// <summary>
        /// Deletes pertained revision records and attachment files/records of the entity.
        /// </summary>
        /// <param name="entityId"></param>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<IRevisionDeletionReport>> DeleteRevisionsAsync<TEntity>(
            string entityId
        ) where TEntity:class
        {
            var reports = new System.Collections.Generic.List<RevisionDeletionReport>();

            // Loads only Id, Version and AttachmentId without tracking, so later removals use stub
            // entities and no loaded rows.
            var projectedRevisions = await _dbContext.Set<GrapeCity.Enterprise.Storage.Facade.Revision<TEntity>>()
                .AsNoTracking()
                .Where(r => r.RefId == entityId)
                .Select(r=> new {r.Id, r.Version, r.AttachmentId})
                .ToListAsync();
            
            // An entity with no revisions yields an empty report list and no save.
            if (!projectedRevisions.Any())
            {
                return reports;
            }
            else
            {
                var latestVersion = projectedRevisions.Max(r=> r.Version);
                // The attachment of the highest-version revision is kept. For example, versions 1
                // (A), 2 (B) and 3 (B) give latest B, so only version 1 is selected below.
                // Revisions with null or empty attachments are also skipped.
                var latestAttchment=projectedRevisions.OrderByDescending(r=> r.Version).First().AttachmentId;
                var revisionsWithAttachment = projectedRevisions.Where(r =>
                        !string.IsNullOrEmpty(r.AttachmentId)
                        && r.AttachmentId != latestAttchment
                ).ToList();

                // When every revision lacks an attachment or shares the latest one, nothing is
                // removed and the list is empty.
                if (!revisionsWithAttachment.Any())
                {
                    return reports;
                }
                else
                {
                    var attachmentEntityType = _dataModelProvider.GetPluginAttachmentType<TEntity>();
                    // Distinct ids, so a shared attachment is looked up once even when several
                    // revisions reference it.
                    var primaryAttachments = revisionsWithAttachment
                        .Where(r => r.AttachmentId != null)
                        .Select(r => r.AttachmentId)
                        .Distinct()
                        .ToList();

                    var shouldDelete = new System.Collections.Generic.HashSet<string>();
                    
                    if (primaryAttachments.Any())
                    {
                        // Only ids yielded by the chunked lookup over the plugin attachment set
                        // are collected; listed ids it does not yield get no attachment removal.
                        await foreach (var attachmentId in GetChunkedAttachmentsAsync(GetDbSet(attachmentEntityType) as System.Linq.IQueryable<GrapeCity.Enterprise.Storage.Models.AttachmentStore>, primaryAttachments))
                        {
                            shouldDelete.Add(attachmentId);
                        }
                    }

                    foreach (var r in revisionsWithAttachment)
                    {
                        // A stub holding just the Id is enough for Remove to mark the row deleted
                        // without loading it.
                        var targetItem = new GrapeCity.Enterprise.Storage.Facade.Revision<TEntity>()
                        {
                            Id = r.Id
                        };
                        _dbContext.Remove(targetItem);
                    }

                    if (shouldDelete.Any())
                    {
                        // Takes the first non-public instance constructor of the plugin attachment
                        // type and invokes it with one argument, an `AttachmentStore` carrying the
                        // id.
                        var ctorInfo = attachmentEntityType.GetConstructors(
                            System.Reflection.BindingFlags.Instance
                            | System.Reflection.BindingFlags.NonPublic
                        )[0];
                        foreach (var attachmentId in shouldDelete)
                        {
                            var att = new GrapeCity.Enterprise.Storage.Models.AttachmentStore()
                            {
                                Id = attachmentId,
                            };

                            var obtained = ctorInfo.Invoke(new[] { att });
                            _dbContext.Remove(obtained);
                        }
                    }
                }
              
                // One save commits all revision and attachment removals queued above.
                await TrySaveChangesAsync(()=>
                {
                });

                // Each selected revision gets one report with Succeeded true and its Version.
                // Revisions filtered out above get no report.
                return revisionsWithAttachment.Select(wr => new RevisionDeletionReport()
                {
                    Succeeded = true,
                    Version = wr.Version,
                    Exception = null,
                }).ToList();
            }
        }
    }
}
