/*
 * Deletes revisions of an entity other than the latest, one at a time or in a batch, together with
 * attachment records whose attachment id appears on no other revision of the same entity. Both
 * methods first load the id, version and attachment id of every revision of the entity without
 * tracking. They check the requested versions against that list, then queue removals as stub
 * entities that carry only an id. All queued removals go to a single TrySaveChangesAsync call.
 * Attachment rows are removed as instances of the plugin attachment type from _dataModelProvider,
 * built through its non-public constructor.
 */
using GrapeCity.Enterprise.Storage.Extension.In;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Extension;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession
    {
        /// <summary>
        /// Returns one report per requested version when at least one version can be deleted;
        /// otherwise returns an empty list and deletes nothing.
        /// </summary>
        public async Task<IReadOnlyList<IRevisionDeletionReport>> DeleteMultiRevisionsAsync<TEntity>(string entityId, HashSet<int> targetVersions, bool ignoreWrongVersion) where TEntity : class, IEntity
        {
            IReadOnlyList<IRevisionDeletionReport> result = null;

            List<IRevisionDeletionReport> reportList = new List<IRevisionDeletionReport>();

            // A null or empty set of versions leaves result null, so the empty reportList is
            // returned.
            if (targetVersions != null && targetVersions.Any())
            {
                var allRevInfo =
                    await _dbContext
                        .Set<Revision<TEntity>>().AsNoTracking()
                        .Where(r => r.RefId == entityId)
                        .Select(r => new
                        {
                            r.Id,
                            r.Version,
                            r.AttachmentId
                        })
                        .ToListAsync();

                if (allRevInfo.Any())
                {
                    var latestVersion = allRevInfo.Max(r => r.Version);

                    // Each requested version is paired with its revision and a possible error. For
                    // example, with versions 1, 2 and 3 stored and {2, 3, 5} requested, 3 gets
                    // CannotDeleteLatestRevisionException, and 5 gets RevisionNotFoundException
                    // unless ignoreWrongVersion is set, in which case its error is null.
                    var errorList = targetVersions.Select(ver =>
                    {
                        var rev = allRevInfo.FirstOrDefault(r => r.Version == ver);
                        return new
                        {
                            ver,
                            rev,
                            error =
                                rev == null
                                    ? (ignoreWrongVersion ? null as StorageException : new RevisionNotFoundException<TEntity>(entityId, ver))
                                    : ver == latestVersion
                                        ? new CannotDeleteLatestRevisionException<TEntity>(latestVersion)
                                        : null as StorageException
                        };
                    }).ToList();

                    // The rev != null check drops versions that are missing but were ignored,
                    // since their error is also null.
                    var validTargetRevs = errorList.Where(t => t.error == null && t.rev != null).Select(t => t.rev).ToList();

                    if (validTargetRevs.Any())
                    {
                        var modelType = _dataModelProvider.GetPluginAttachmentType<TEntity>();

                        // An attachment id is picked only if exactly one stored revision uses it.
                        // If versions 1 and 2 both use attachment A, deleting both of them still
                        // keeps A, because each count is 2.
                        var primaryAttachments = validTargetRevs.Where(r => r.AttachmentId != null).Where(r => allRevInfo.Count(r2 => r2.AttachmentId == r.AttachmentId) == 1).Select(r => r.AttachmentId).Distinct().ToList();

                        HashSet<string> sharedAttachments = new HashSet<string>();

                        if (primaryAttachments.Any())
                        {
                            // The ids yielded for these attachments are what actually get removed;
                            // the set merges duplicates.
                            var attForDel = GetChunkedAttachmentsAsync(GetDbSet(modelType) as IQueryable<AttachmentStore>, primaryAttachments);
                            await foreach (var attId in attForDel)
                            {
                                sharedAttachments.Add(attId);
                            }
                        }

                        foreach (var rev in validTargetRevs)
                        {
                            // Removing an untracked stub with only its key set makes EF Core mark
                            // that row Deleted without loading it first.
                            var revForDel = new Revision<TEntity>
                            {
                                Id = rev.Id
                            };
                            _dbContext.Remove(revForDel);
                        }

                        if (sharedAttachments.Any())
                        {
                            // Takes the first non-public instance constructor of the plugin
                            // attachment type and assumes it accepts a single AttachmentStore.
                            var constructor = modelType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                            foreach (var attId in sharedAttachments)
                            {
                                var attForDel = new AttachmentStore { Id = attId };

                                var attForDelObj = constructor.Invoke(new object[] { attForDel });

                                _dbContext.Remove(attForDelObj);
                            }
                        }

                        // TrySetStorageTrackingChangedEntitiesDataForVer3 is passed as the
                        // callback for this save.
                        await TrySaveChangesAsync(() => TrySetStorageTrackingChangedEntitiesDataForVer3());

                        // Versions that were missing but ignored are reported as Succeeded with no
                        // exception.
                        result = errorList.Select(r => new RevisionDeletionReport {Succeeded = r.error == null, Version = r.ver, Exception = r.error}).ToList();
                    }
                }
            }

            return result ?? reportList;
        }

        /// <summary>
        /// Single-version form: invalid input throws instead of producing a failed report.
        /// </summary>
        public async Task<IRevisionDeletionReport> DeleteRevisionAsync<TEntity>(string entityId, int version) where TEntity : class, IEntity
        {
            var report =
                new RevisionDeletionReport
                {
                    Succeeded = true,
                    Version = version,
                    Exception = null
                };

            var allRevInfo =
                await _dbContext
                    .Set<Revision<TEntity>>().AsNoTracking()
                    .Where(r => r.RefId == entityId)
                    .Select(r => new
                    {
                        r.Id,
                        r.Version,
                        r.AttachmentId
                    })
                    .ToListAsync();

            var targetRev = allRevInfo.FirstOrDefault(rev => rev.Version == version);

            if (targetRev == null)
                throw new RevisionNotFoundException<TEntity>(entityId, version);

            // allRevInfo cannot be empty here because targetRev was found, so Max does not throw.
            var latestVersion = allRevInfo.Max(r => r.Version);

            if (targetRev.Version == latestVersion)
            {
                throw new CannotDeleteLatestRevisionException<TEntity>(latestVersion);
            }

            var modelType = _dataModelProvider.GetPluginAttachmentType<TEntity>();

            HashSet<string> sharedAttachments = new HashSet<string>();

            // The attachment is considered only if no other revision of this entity uses the same
            // attachment id.
            if (targetRev.AttachmentId != null && allRevInfo.Count(r => r.AttachmentId == targetRev.AttachmentId) == 1)
            {
                var attForDel = GetChunkedAttachmentsAsync(GetDbSet(modelType) as IQueryable<AttachmentStore>, new[] { targetRev.AttachmentId });
                await foreach (var attId in attForDel)
                {
                    sharedAttachments.Add(attId);
                }
            }
            
            var revForDel = new Revision<TEntity>
            {
                Id = targetRev.Id
            };
            _dbContext.Remove(revForDel);

            if (sharedAttachments.Any())
            {
                var constructor = modelType.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                foreach (var attId in sharedAttachments)
                {
                    var attForDel = new AttachmentStore { Id = attId };

                    var attForDelObj = constructor.Invoke(new object[] { attForDel });
                    
                    _dbContext.Remove(attForDelObj);
                }
            }

            await TrySaveChangesAsync(() => TrySetStorageTrackingChangedEntitiesDataForVer3());

            // The report is always successful, because every failure path above throws.
            return report;
        }
    }
}
