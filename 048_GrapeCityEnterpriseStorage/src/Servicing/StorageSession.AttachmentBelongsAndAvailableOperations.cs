/*
 * Checks whether an attachment belongs to an entity type's collection. Also maps each matching
 * envelope that is not soft-deleted to the operations available on it, keyed by envelope id. The
 * second method narrows the query with the caller's filter and then _ApplyFilter. When row ACL is
 * enabled, it left-joins the ACL rows so that each envelope's entries reach
 * _GetAvailableOperations.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    partial class StorageSession
    {
        // —— Attachment 操作 ——

        internal async Task _EnsureAttachmentBelongsAsync<TEntity>(string attachmentId)
        {
            // A null id passes without any query or check.
            if (attachmentId is null) return;

            // Ownership is matched against the entity type's simple name, so an entity class Order
            // expects OwnerCollection "Order".
            var expected = typeof(TEntity).Name;

            var set = (GetDbSet(_dataModelProvider.GetPluginAttachmentType<TEntity>()) as IQueryable<AttachmentStore>)
                      .AsNoTracking();

            var att = await set
                .Where(a => a.Id == attachmentId)
                .Select(a => new { a.OwnerCollection })
                .FirstOrDefaultAsync();

            if (att == null)
                throw new AttachmentNotFoundException<TEntity>(attachmentId);

            if (att.OwnerCollection != expected)
                throw new AttachmentNotBelongToCollectionException<TEntity>(attachmentId);
        }

        async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>>> _GetEnvelopeIdAndAvailableOperationsAsync<TEntity>(
            Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            var query = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>()
                .AsNoTracking());

            if (filter is not null) query = query.Where(filter);
            query = _ApplyFilter(query);

            if (!_dataModelProvider.IsRowAclEnabled<TEntity>())
            {
                var tuples = await query.Select(env => new { env.Id, env.CreatedBy })
                    .ToListAsync();

                // Without row ACL, operations depend only on the creator; ToDictionary throws if
                // two rows share an Id.
                return tuples.ToDictionary(tup => tup.Id, tup => _GetAvailableOperations(tup.CreatedBy));
            }
            else
            {
                // GroupJoin followed by DefaultIfEmpty is a left join. An envelope with no ACL
                // rows still yields one tuple, with a null acl, so it stays in the result.
                var tuples = await query
                    .GroupJoin(_dbContext.Set<RowAcl<TEntity>>(),
                                env => env.Id,
                                acl => acl.RefId,
                                (env, acls) => new { env, acls })
                    .SelectMany(
                        h => h.acls.DefaultIfEmpty(),
                        (h, acl) =>
                        new
                        {
                            Id = h.env.Id,
                            CreatedBy = h.env.CreatedBy,
                            acl = acl,
                        })
                    .ToListAsync();

                // Regrouping by id and creator merges the joined rows. An envelope with two ACL
                // rows yields two tuples, which become one group passed to
                // _GetAvailableOperations.
                return tuples.GroupBy(a => new { a.Id, a.CreatedBy })
                        .ToDictionary(g => g.Key.Id, g => _GetAvailableOperations(g.Key.CreatedBy, g));
            }
        }
    }
}
