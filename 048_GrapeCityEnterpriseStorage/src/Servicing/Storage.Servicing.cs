/*
 * Reassigns the owner of one stored entity. A super user sets CreatedBy on its envelope and, for
 * versioned types, on every revision whose RefId matches, and these changes are then saved. The
 * id-based async method does the work, and both envelope overloads pass only envelope.Id on. The
 * action given to TrySaveChangesAsync detaches the changed rows and their Value targets and logs
 * the change to the cache scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.DependencyInjection;



namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable,
        IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022,
        ILowLevelStorage
    {
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////////////////////////////////////

        #region Ownership

#pragma warning disable CS0618 // Type or member is obsolete
        public async Task ChangeOwnerAsync<TEntity>(string id, string userKey)
        {
            _EnsureEntityTypeIsValid<TEntity>();


            // The super-user check runs before id and userKey are validated, so a caller who is
            // not a super user gets SuperUserRequiredException even when the arguments are empty.
            if (!CurrentUser.IsSuperUser())
            {
                throw new SuperUserRequiredException();
            }


            _EnsureEntityIdIsNotEmpty(id);
            _EnsureUserIdIsNotEmpty(userKey);


            /* Envelope */
            var envelope = await _GetTrackedEnvelopeNoAclCheckingAsync <TEntity>(id, false);

            envelope.CreatedBy = userKey;


            /* Revisions */
            var revisions = new List<Revision<TEntity>>();

            // For unversioned types the list stays empty, so both revision loops do nothing.
            if (_dataModelProvider.IsVersioned<TEntity>())
            {
                revisions = await _dbContext.Set<Revision<TEntity>>()
                    .Where(rev => rev.RefId == id)
                    .ToListAsync();

                foreach (var revision in revisions)
                {
                    revision.CreatedBy = userKey;
                }
            }

            /* Commit to Database */
            await TrySaveChangesAsync(() =>
            {
                /* Revisions */
                foreach (var revision in revisions)
                {
                    // Each revision and the entity behind its Value reference are both detached,
                    // so neither stays in the change tracker.
                    _dbContext.Entry(revision).Reference("Value").TargetEntry.State = EntityState.Detached;
                    _dbContext.Entry(revision).State = EntityState.Detached;
                }

                /* Envelope */
                _dbContext.Entry(envelope).Reference("Value").TargetEntry.State = EntityState.Detached;
                _dbContext.Entry(envelope).State = EntityState.Detached;


                // Entity and ACL changes are both logged under the envelope Id. Nothing is logged
                // when _cacheScope is null.
                _cacheScope?.LogEntityChanges(envelope.Id);

                _cacheScope?.LogAclChanges(envelope.Id);
            });
        }

        public void ChangeOwner<TEntity>(Envelope<TEntity> envelope, string userKey)
        {
            ChangeOwner<TEntity>(envelope.Id, userKey);
        }

        /// <summary>
        /// The envelope's other fields are ignored, and the entity is reloaded by its Id.
        /// </summary>
        public async Task ChangeOwnerAsync<TEntity>(Envelope<TEntity> envelope, string userKey)
        {
            await ChangeOwnerAsync<TEntity>(envelope.Id, userKey);
        }
#pragma warning restore CS0618 // Type or member is obsolete

        #endregion
    }
}
