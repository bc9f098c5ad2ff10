/*
 * Marks an envelope as soft deleted after loading it for update and checking delete permission,
 * then saves with a bounded retry on concurrency conflicts. On each conflict it reloads the row's
 * current database values as the original values and reapplies the deletion fields before trying
 * again. Any failure is logged and rethrown as DatabaseAccessException. Whether saving succeeds or
 * not, the envelope and its value are detached from the context and the change is reported to the
 * cache scope, if one exists.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Conventions;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using IUser = GrapeCity.Enterprise.Storage.Facade.IUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021,IExtendedStorageSession11152021,IExtendedStorageSession01042022,IExtendedStorageSession01062022, ILowLevelStorage
    {
        public async Task<Envelope<TEntity>> SoftDeleteAsync<TEntity>(string id)
        {
            // Loaded without an access check and with queryForUpdation set, so the ACL check on
            // the next line is the only permission gate and it uses the Delete operation.
            var trackedEnv = await _GetTrackedEnvelopeNoAclCheckingAsync<TEntity>(id, queryForUpdation: true).ConfigureAwait(false);
            await _EnsureEntityRowAclAsync(trackedEnv, Operations.Delete).ConfigureAwait(false);

            trackedEnv.IsSoftDeleted = true;
            trackedEnv.DeletedAt = DateTime.Now;
            trackedEnv.DeletedBy = CurrentUser.Key;


            try
            {
                TryBeginTransaction();

                // With retryCnt starting at 1 and the throw taking effect only once it exceeds 5,
                // there is one initial save plus up to five retries, so six attempts in all before
                // giving up.
                int maxRetry = 5, retryCnt = 1;

                while (true)
                {
                    try
                    {
                        await this._dbContext.SaveChangesAsync().ConfigureAwait(false);
                        break;
                    }
                    catch (DbUpdateException ex)
                    {
                        // Without any failed entries there is nothing to refresh, so this case is
                        // rethrown at once instead of retried.
                        if (!ex.Entries.Any())
                        {
                            _logger.LogWarning("EFCore issue met in SaveChanges due to empty entries on DbUpdateException.Entries.");
                            throw;
                        }

                        // if exception is caused by concurrency check

                        if (retryCnt > maxRetry)
                            throw;

                        _logger.LogWarning($"Operating entity {trackedEnv.Id} is modified in another operation.");

                        // First throws InvalidOperationException if no entry is in the Modified
                        // state, and the outer catch then wraps it like any other failure.
                        var dbEntry = ex.Entries.First(entry => entry.State == EntityState.Modified);
                        // Copying the database values into OriginalValues makes the next save
                        // compare against the row as it is now, so the concurrency check can pass
                        // if nothing changes in between.
                        dbEntry.OriginalValues.SetValues(dbEntry.GetDatabaseValues());

                        // reset to the value to be set
                        trackedEnv.IsSoftDeleted = true;
                        trackedEnv.DeletedAt = DateTime.Now;
                        trackedEnv.DeletedBy = CurrentUser.Key;

                        retryCnt++;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SaveChanges failed after max retry count reached.");
                throw new DatabaseAccessException(ex);
            }
            finally
            {
                // remove tracking so as not to effect later operation
                _dbContext.Entry(trackedEnv).Reference(env => env.Value).TargetEntry.State = EntityState.Detached;
                // After detaching, the returned envelope is no longer tracked, so later changes to
                // it are not picked up by a later SaveChanges on this context.
                _dbContext.Entry(trackedEnv).State = EntityState.Detached;

                _cacheScope?.LogEntityChanges(trackedEnv.Id);
            }

            return trackedEnv;
        }

        private enum QueryTarget
        {
            UnDeleted = 0,
            SoftDeleted = 1,
        }
    }
}
