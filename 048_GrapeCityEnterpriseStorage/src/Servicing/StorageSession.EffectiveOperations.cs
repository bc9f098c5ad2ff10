/*
 * Works out which operations the current user may perform on stored records of an entity type,
 * either for one record by id or envelope, or as a table over a filtered set of records. Each path
 * grants every operation except Create to super users, or when neither collection nor row ACLs are
 * enabled; otherwise it intersects collection-level operations with row-level ones. Row-level
 * rights come from RowAcl entries, read either through the envelope cache, which keeps every
 * role's entries per record id, or by an aggregate database query. Optionally, holding a
 * configured operation also grants Read. The async single-record method repeats the sync logic
 * step for step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021
        , IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        public Operations GetEffectiveOperations<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);

            // The creator is read before the super-user check, so this lookup runs for every
            // caller; its value is used only in the creator comparison further down.
            var createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);

            // Super users get every operation except Create, and no ACL setting is consulted for
            // them.
            if (CurrentUser.IsSuperUser())
                return Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            var collectionAclEnabled = _dataModelProvider.IsCollectionAclEnabled<TEntity>();
            var rowAclEnabled = _dataModelProvider.IsRowAclEnabled<TEntity>();

            if (!collectionAclEnabled && !rowAclEnabled)
                return Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            // When only row ACLs are on, the collection side is a mask that lets every row right
            // through, Create included; Create is dropped later because no row flag ever sets it.
            var collectionOps = collectionAclEnabled
                ? GetEffectiveCollectionOperations<TEntity>()
                : Operations.Create | Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            // The creator of a record skips the per-record grants and gets whatever the collection
            // allows, with Create masked off.
            if (!rowAclEnabled || createdBy == CurrentUser.Key)
                return collectionOps & (Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);

            // The null-conditional check makes a missing cache behave like a cache that does not
            // support this entity type, so the call goes to the query path below.
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                //fast path, with cache
                if (!_envelopeCache.TryGetACLs(id, out var acl))
                {
                    // On a miss, the entries of all roles for the record are loaded and cached,
                    // not just those of the user's roles, so the role filter in the loop below
                    // applies to cached and fresh lists alike.
                    acl = _dbContext.Set<RowAcl<TEntity>>()
                        .AsNoTracking()
                        .Where(a => a.RefId == id)
                        .ToList()
                        .Cast<IRowAcl>()
                        .ToList()
                        .AsReadOnly();

                    _envelopeCache.SetACLs(id, acl);
                }


                Operations ops = default;
                // Rights are the OR of every matching entry's flags. For example, one entry giving
                // Read and another giving Update yield Read | Update, and with collection
                // operations Read | Delete the result is Read. No matching entries leave ops
                // empty, so the record grants nothing.
                foreach (var rac in acl.Where(a => _fixedRoles.Contains(a.Role)))
                {
                    if (rac.Read == 1)
                        ops |= Operations.Read;
                    if (rac.Update == 1)
                        ops |= Operations.Update;
                    if (rac.Delete == 1)
                        ops |= Operations.Delete;
                    if (rac.ChangePermission == 1)
                        ops |= Operations.ChangePermission;
                    if (rac.Execute == 1)
                        ops |= Operations.Execute;
                }

                //alt-read
                if (_shouldCheckAltReadPermission)
                {
                    // Read is added only when ops holds every bit of the configured alternative
                    // operation; with Update configured, an entry granting only Update also yields
                    // Read.
                    if ((ops & _useAlternativeReadPermission) == _useAlternativeReadPermission)
                    {
                        ops |= Operations.Read;
                    }
                }

                return collectionOps & ops;
            }

            //slow path, no cache
            var acls = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking().Where(a => a.RefId == id && _fixedRoles.Contains(a.Role));

            // All rows share one RefId, so grouping yields at most one group; a flag is set when
            // the largest value among the user's entries for that column is 1. With no matching
            // rows FirstOrDefault returns null and rowOps stays empty.
            var combined = acls.GroupBy(a => a.RefId)
                .Select(a => new
                {
                    Read = a.Max(aa => aa.Read),
                    Update = a.Max(aa => aa.Update),
                    Delete = a.Max(aa => aa.Delete),
                    ChangePermission = a.Max(aa => aa.ChangePermission),
                    Execute = a.Max(aa => aa.Execute)
                })
                .FirstOrDefault();

            Operations rowOps = default;

            if (combined != null)
            {
                if (combined.Read == 1)
                    rowOps |= Operations.Read;
                if (combined.Update == 1)
                    rowOps |= Operations.Update;
                if (combined.Delete == 1)
                    rowOps |= Operations.Delete;
                if (combined.ChangePermission == 1)
                    rowOps |= Operations.ChangePermission;
                if (combined.Execute == 1)
                    rowOps |= Operations.Execute;

                //alt-read
                if (_shouldCheckAltReadPermission)
                {
                    // Unlike the cache path, Read is added here only when the configured value is
                    // exactly one of these four single flags; any other value leaves rowOps
                    // unchanged.
                    switch (_useAlternativeReadPermission)
                    {
                        case Operations.Update:
                            if ((rowOps & Operations.Update) == Operations.Update)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.Delete:
                            if ((rowOps & Operations.Delete) == Operations.Delete)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.Execute:
                            if ((rowOps & Operations.Execute) == Operations.Execute)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.ChangePermission:
                            if ((rowOps & Operations.ChangePermission) == Operations.ChangePermission)
                                rowOps |= Operations.Read;
                            break;
                    }                    
                }
            }

            // Intersecting with collectionOps means a row grant cannot exceed what the collection
            // allows, and Create never survives because rowOps never carries it.
            return collectionOps & rowOps;
        }

        /// <summary>
        /// Same decision sequence as the synchronous overload, with the creator lookup and both
        /// database reads awaited; the cache lookup and store stay synchronous.
        /// </summary>
        public async Task<Operations> GetEffectiveOperationsAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);

            var createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);

            if (CurrentUser.IsSuperUser())
                return Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            var collectionAclEnabled = _dataModelProvider.IsCollectionAclEnabled<TEntity>();
            var rowAclEnabled = _dataModelProvider.IsRowAclEnabled<TEntity>();

            if (!collectionAclEnabled && !rowAclEnabled)
                return Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            var collectionOps = collectionAclEnabled
                ? GetEffectiveCollectionOperations<TEntity>()
                : Operations.Create | Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            if (!rowAclEnabled || createdBy == CurrentUser.Key)
                return collectionOps & (Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);

            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                //fast path, with cache
                if (!_envelopeCache.TryGetACLs(id, out var acl))
                {
                    // The parentheses make the awaited list the source of Cast, so the conversion
                    // to IRowAcl runs in memory after the query completes.
                    acl = (await _dbContext.Set<RowAcl<TEntity>>()
                            .AsNoTracking()
                            .Where(a => a.RefId == id)
                            .ToListAsync())
                        .Cast<IRowAcl>()
                        .ToList()
                        .AsReadOnly();

                    _envelopeCache.SetACLs(id, acl);
                }


                Operations ops = default;
                // As in the sync path, only entries for the fixed roles count, and their flags are
                // OR-ed together.
                foreach (var rac in acl.Where(a => _fixedRoles.Contains(a.Role)))
                {
                    if (rac.Read == 1)
                        ops |= Operations.Read;
                    if (rac.Update == 1)
                        ops |= Operations.Update;
                    if (rac.Delete == 1)
                        ops |= Operations.Delete;
                    if (rac.ChangePermission == 1)
                        ops |= Operations.ChangePermission;
                    if (rac.Execute == 1)
                        ops |= Operations.Execute;
                }

                //alt-read
                if (_shouldCheckAltReadPermission)
                {
                    if ((ops & _useAlternativeReadPermission) == _useAlternativeReadPermission)
                        ops |= Operations.Read;
                }

                return collectionOps & ops;
            }

            //slow path, no cache
            var acls = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking().Where(a => a.RefId == id && _fixedRoles.Contains(a.Role));

            // The grouped Max query runs in the database; a null result means the user's fixed
            // roles have no entry for this record.
            var combined = await acls.GroupBy(a => a.RefId)
                .Select(a => new
                {
                    Read = a.Max(aa => aa.Read),
                    Update = a.Max(aa => aa.Update),
                    Delete = a.Max(aa => aa.Delete),
                    ChangePermission = a.Max(aa => aa.ChangePermission),
                    Execute = a.Max(aa => aa.Execute)
                })
                .FirstOrDefaultAsync();

            Operations rowOps = default;

            if (combined != null)
            {
                if (combined.Read == 1)
                    rowOps |= Operations.Read;
                if (combined.Update == 1)
                    rowOps |= Operations.Update;
                if (combined.Delete == 1)
                    rowOps |= Operations.Delete;
                if (combined.ChangePermission == 1)
                    rowOps |= Operations.ChangePermission;
                if (combined.Execute == 1)
                    rowOps |= Operations.Execute;

                //alt-read
                if (_shouldCheckAltReadPermission)
                {
                    switch (_useAlternativeReadPermission)
                    {
                        case Operations.Update:
                            if ((rowOps & Operations.Update) == Operations.Update)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.Delete:
                            if ((rowOps & Operations.Delete) == Operations.Delete)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.Execute:
                            if ((rowOps & Operations.Execute) == Operations.Execute)
                                rowOps |= Operations.Read;
                            break;
                        case Operations.ChangePermission:
                            if ((rowOps & Operations.ChangePermission) == Operations.ChangePermission)
                                rowOps |= Operations.Read;
                            break;
                    }
                }
            }

            return collectionOps & rowOps;
        }

        /// <summary>
        /// Only the envelope's Id is used, so the outcome matches the id overload; a null envelope
        /// throws NullReferenceException when Id is read.
        /// </summary>
        public Operations GetEffectiveOperations<TEntity>(Envelope<TEntity> envelope)
        {
            return GetEffectiveOperations<TEntity>(envelope.Id);
        }

        /// <summary>
        /// Same as the synchronous envelope overload: the result depends on the Id alone.
        /// </summary>
        public async Task<Operations> GetEffectiveOperationsAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await GetEffectiveOperationsAsync<TEntity>(envelope.Id);
        }

        public IReadOnlyDictionary<string, Operations> GetEffectiveOperationsTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            // Soft-deleted envelopes are excluded and the shared filter applied before the
            // caller's filter, so the table keys are only the records all of these steps let
            // through.
            var envelopes = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking());
            envelopes = _ApplyFilter<TEntity>(envelopes).Cast<Envelope<TEntity>>();

            if (filter != null)
                envelopes = envelopes.Where(filter);

            // Ids are materialized before ToDictionary, so the filtered query runs once; a
            // repeated id would make ToDictionary throw.
            if (CurrentUser.IsSuperUser())
                return envelopes.Select(e => e.Id).ToList().ToDictionary(i => i, (i) => Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);


            var collectionAclEnabled = _dataModelProvider.IsCollectionAclEnabled<TEntity>();
            var rowAclEnabled = _dataModelProvider.IsRowAclEnabled<TEntity>();

            if (!collectionAclEnabled && !rowAclEnabled)
                return envelopes.Select(e => e.Id).ToList().ToDictionary(i => i, (i) => Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);

            // The table follows a different creator rule from the per-id method: instead of
            // comparing CreatedBy with the current user's key, it gives the creator's role full
            // rights when that role has no entry.
            if (!collectionAclEnabled && rowAclEnabled)
                return GetEffectiveOperationsTableWithoutCollectionAcl(envelopes);

            if (collectionAclEnabled && !rowAclEnabled)
            {
                //row exceptions will be ignored
                var collectionOps = GetEffectiveCollectionOperations<TEntity>();

                // Create is stripped so table values hold only rights on existing records.
                return envelopes.Select(e => e.Id).ToList().ToDictionary(i => i, (i) => collectionOps & ~Operations.Create);
            }

            if (collectionAclEnabled && rowAclEnabled)
            {
                // Helper values never contain Create, so the AND keeps only row rights that the
                // collection also allows; for example, row Read | Update with collection Read |
                // Create gives Read.
                var table = GetEffectiveOperationsTableWithoutCollectionAcl(envelopes);

                var collectionPermission = GetEffectiveCollectionOperations<TEntity>();

                return table.ToDictionary(pair => pair.Key, pair => pair.Value & collectionPermission);
            }

            // The four branches cover every combination of the two flags; this throw only gives
            // the method a final statement.
            throw new StorageInternalException("Unreachable code");
        }

        /// <summary>
        /// The user's rights per record from the row ACL alone: the OR of the entries of every
        /// role the user holds; a record without entries gives full rights to its creator's role.
        /// </summary>
        private IReadOnlyDictionary<string, Operations> GetEffectiveOperationsTableWithoutCollectionAcl<TEntity>(IQueryable<Envelope<TEntity>> envelopes)
        {
            const Operations full = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;
            // The left join keeps envelopes with no ACL entries, pairing each with a null acl so
            // the record still appears in the result.
            var q = from env in envelopes
                join acl in _dbContext.Set<RowAcl<TEntity>>() on env.Id equals acl.RefId into acls from tmp in acls.DefaultIfEmpty()
                select new { Id = env.Id, CreatedBy = env.CreatedBy, acl = tmp };
            // Roles are copied into a list once, and the per-record filtering below reuses that
            // list.
            var userRoles = CurrentUser.Roles.ToList();
            // The joined rows are loaded before grouping, so grouping and all flag logic run in
            // memory; each group is one record with its Id and CreatedBy.
            return q.ToList().GroupBy(t => new { t.Id, t.CreatedBy }).ToDictionary(
                g => g.Key.Id,
                g =>
                {
                    // The creator's role key is built from CreatedBy and compared with the ACL
                    // role keys and the user's roles below.
                    var creatorRole = _MakeUserRole(g.Key.CreatedBy);
                    // Entries are first merged per role, with flags OR-ed and the alternative-read
                    // rule applied per role, so Read is added only for a role that itself holds
                    // the configured operation.
                    var entries = g.Where(gg => gg.acl != null).Select(gg => gg.acl)
                        .GroupBy(a => a.Role)
                        .ToDictionary(g1 => g1.Key, g1 =>
                        {
                            Operations result = 0;
                            if (g1.Any(a => a.Read == 1)) result |= Operations.Read;
                            if (g1.Any(a => a.Update == 1)) result |= Operations.Update;
                            if (g1.Any(a => a.Delete == 1)) result |= Operations.Delete;
                            if (g1.Any(a => a.ChangePermission == 1)) result |= Operations.ChangePermission;
                            if (g1.Any(a => a.Execute == 1)) result |= Operations.Execute;
                            if (_shouldCheckAltReadPermission && result.HasFlag(_useAlternativeReadPermission))
                                result |= Operations.Read;
                            return result;
                        });
                    // The creator's role gets full rights whenever it has no entry of its own,
                    // even if other roles have entries; an explicit entry for that role is kept as
                    // it is.
                    if (!entries.ContainsKey(creatorRole))
                        entries[creatorRole] = full;
                    // The user's rights are the OR over the roles they hold. For example, a user
                    // in role X and the creator's role, where X grants Delete and the creator's
                    // role has no entry, gets full rights. A user holding none of the listed roles
                    // gets None.
                    return entries.Where(entry => userRoles.Contains(entry.Key))
                        .Aggregate(Operations.None, (ops, entry) => ops | entry.Value);
                });
        }
    }
}
