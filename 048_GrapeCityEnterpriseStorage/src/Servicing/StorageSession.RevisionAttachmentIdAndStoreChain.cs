/*
 * Resolves which attachment belongs to an entity's revision or active version, and lists chains of
 * attachment store records linked through PreviousId. The first method checks input and collection
 * permission, then reads either the Revision table or the entity envelope, with a row ACL check
 * before returning. The second builds a no-tracking query and hands it to a lazy iterator.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Facade.Logging;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Servicing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System.Linq.Expressions;
using System.Numerics;
using System.Text.Json;



namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession
    {
        public async Task<string> GetRevisionAttachmentIdAsync<TEntity>(string id, int? revision)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            _EnsureRevisionValueIsValid(revision);
            // Validation and collection-level Select permission run before either branch, so both
            // paths fail early on bad input.
            await _EnsureCollectionPermissionAsync<TEntity>(Operations.Select);

            if(revision.HasValue)
            {
                // The creator is fetched on its own so the row ACL check passes before the
                // Revision table is read.
                _EnsureRevisionIsEnabled<TEntity>();

                var createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
                await _EnsureEntityRowAclAsync<TEntity>(id, createdBy, Operations.Select);

                var rev = await _dbContext.Set<Revision<TEntity>>()
                    .AsNoTracking()
                    .Where(r => 
                        r.RefId == id &&
                        r.Version == revision.Value)
                    .Select(r => new { AttachmentId = r.AttachmentId })
                    .FirstOrDefaultAsync();

                // A missing revision throws instead of returning null, e.g. revision 3 when only
                // versions 1 and 2 exist.
                if (rev == null)
                    throw new RevisionNotFoundException<TEntity>(id, revision.Value);
                
                return rev.AttachmentId;
            }
            else // revision == null, implies an active version
            {
                // The envelope loads without an ACL check, so the check on the loaded envelope in
                // the next step is what guards access.
                var envelope = await _GetNoTrackingEnvelopeNoAclCheckingAsync<TEntity>(id, false);
                await _EnsureEntityRowAclAsync<TEntity>(envelope, Operations.Select);
                return envelope.AttachmentId;
            }
        }

        public IAsyncEnumerable<string> GetAttachmentStoreChainAsync(
            string attachmentId, IEnumerable<string> primaryAttachments)
        {
            // Each id is yielded before the next query runs, so a consumer can stop early. If
            // C.PreviousId is B and B.PreviousId is A, the primary A yields A, B, C.
            static async IAsyncEnumerable<string> Impl(
                IQueryable<AttachmentStore> queryRoot, IEnumerable<string> primaryAttachments)
            {
                foreach(var primaryAttachment in primaryAttachments)
                {
                    string? currentId = primaryAttachment;

                    while(currentId != null)
                    {
                        yield return currentId;

                        currentId = await queryRoot
                            .Where(a => a.PreviousId == currentId)
                            .Select(a => a.Id)
                            .FirstOrDefaultAsync();
                    }
                }
            }

            // No query runs until the result is enumerated; this root is reused for every lookup.
            var queryRoot = 
                _dbContext.Set<AttachmentStore>().AsNoTracking();

            return Impl(queryRoot, primaryAttachments);
        }
    }
}
