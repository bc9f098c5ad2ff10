/*
 * Works out which operations roles, and the current user, may perform on envelopes of an entity
 * type, using per-row entries from RowAcl<TEntity> and a collection-level permission.
 * GetEffectiveOperationsTableAsync reduces everything to one Operations value per envelope for the
 * current user. It returns full rights at once for super users, or when neither ACL kind is
 * enabled. The GetAclEntries methods return the role-to-operations map for one envelope, reading
 * through _envelopeCache when it supports the type, or for every envelope that matches a filter.
 * Each row-ACL path turns the 0/1 columns into flags in the same way and may add Read according to
 * _shouldCheckAltReadPermission and _useAlternativeReadPermission. Each also gives the creator's
 * role full rights unless an explicit entry exists for that role.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Annotations;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;
using System.Text.Json;
using NewLife.Serialization;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Returns envelope id to the current user's effective operations for every envelope that
        /// passes the soft-delete skip, _ApplyFilter and the optional caller filter. All queries
        /// stay composable IQueryable objects until a ToListAsync call, so the filter is translated
        /// into the database query. The local function below reuses the same envelopes query.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, Operations>> GetEffectiveOperationsTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            // filter envelopes by given filter
            _EnsureEntityTypeIsValid<TEntity>();
            // AsNoTracking keeps the loaded envelopes out of the context's change tracker; here
            // they are only read to compute permissions.
            var envelopes = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>()
                    .AsNoTracking<Envelope<TEntity>>());
            // _ApplyFilter runs before the caller's filter here. The table methods further down
            // apply them in the opposite order.
            envelopes = _ApplyFilter(envelopes);
            if (filter != null)
                envelopes = envelopes.Where(filter);

            // check user
            if (CurrentUser.IsSuperUser())
                return (await envelopes.Select(e => e.Id).ToListAsync()).ToDictionary(
                    i => i,
                    i => Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);

            // The two settings choose one of four branches below, and together they cover every
            // combination.
            var colAclEnabled = _dataModelProvider.IsCollectionAclEnabled<TEntity>();
            var rowAclEnabled = _dataModelProvider.IsRowAclEnabled<TEntity>();
            
            // neither collection ACL nor row ACL is enabled, consider user operation as all allowed
            if (!colAclEnabled && !rowAclEnabled)
            {
                // With no ACL at all, every visible envelope gets all five operation flags and no
                // ACL rows are read.
                return (await envelopes.Select(e => e.Id).ToListAsync()).ToDictionary(
                    i => i,
                    i => Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute);
            }
            
            // row ACL is enabled, collection ACL is disabled
            if (!colAclEnabled && rowAclEnabled)
                return await GetEffectiveRowOperationsAsync();

            // collection ACL is enabled, row ACL is disabled
            if (colAclEnabled && !rowAclEnabled)
            {
                // The collection permission is fetched once and applied to every id. The mask
                // keeps only the five known flags; for example, a collection value of Read|Update
                // gives Read|Update for each envelope.
                var collectionPermission = await GetEffectiveCollectionOperationsAsync<TEntity>();
                return (await envelopes.Select(e => e.Id).ToListAsync()).ToDictionary(
                    i => i,
                    i => collectionPermission & (Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute));
            }

            // both collection ACL and row ACL are enabled
            if (colAclEnabled && rowAclEnabled)
            {
                // Row rights are computed per envelope and then narrowed by the collection rights.
                // For example, row Read|Update|Delete AND collection Read gives Read only. Because
                // the dictionary comes from rowPermissions, it has the same ids as the filtered
                // envelope query.
                var rowPermissions = await GetEffectiveRowOperationsAsync();
                var collectionPermission = await GetEffectiveCollectionOperationsAsync<TEntity>();
                return rowPermissions.ToDictionary(pair => pair.Key, pair => pair.Value & collectionPermission);
            }
            
            // The four branches above cover every true/false pair, so this is not reached; it
            // exists because every path of the method must return or throw.
            throw new StorageInternalException("Unreachable code");
            
            // Local function that captures the filtered envelopes query. It returns id to the OR
            // of the flags of every role entry the current user holds.
            async Task<IReadOnlyDictionary<string, Operations>> GetEffectiveRowOperationsAsync()
            {
                var raclEntities = _dbContext.Set<RowAcl<TEntity>>();
                // A left join, via the group join with DefaultIfEmpty: an envelope without ACL
                // rows still yields one row with a null acl, so it is not lost from the result.
                var q = from env in envelopes
                    join acl in raclEntities on env.Id equals acl.RefId into acls from tmp in acls.DefaultIfEmpty()
                    select new { Id = env.Id, CreatedBy = env.CreatedBy, acl = tmp };
                // The joined rows are materialized first; grouping and flag building then run in
                // memory. Grouping on Id with CreatedBy gathers one envelope's rows under one key.
                var qr = (await q.ToListAsync()).GroupBy(t => new {t.Id, t.CreatedBy}).ToDictionary(
                    g => g.Key.Id,
                    g =>
                    {
                        // This drops the null placeholder that the left join produces for
                        // envelopes without ACL rows.
                        var aclEnumerable = g.Where(gg => gg.acl != null).Select(gg => gg.acl).ToList();
                        // An envelope with no entries grants only its creator's role full rights;
                        // no other role appears in its map.
                        if (!aclEnumerable.Any())
                            return new Dictionary<string, Operations>
                            {
                                {_MakeUserRole(g.Key.CreatedBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                            };
                        var entryDict = new Dictionary<string, Operations>();
                        // Rows are grouped by Role, so several rows for the same role merge by OR
                        // instead of clashing as duplicate keys. For example, one row with Read=1
                        // and another with Update=1 for role R give R Read|Update.
                        entryDict = aclEnumerable.GroupBy(raclEntity => raclEntity.Role)
                            .ToDictionary(g1 => g1.Key, g1 =>
                             {
                                 var temp = g1.ToList();

                                 // The value starts with no flags; each column is set only when it
                                 // equals 1 exactly, so any other stored value grants nothing.
                                 Operations result = 0;
                                 if (temp.Any(raclEntity => raclEntity.Read == 1))
                                     result |= Operations.Read;

                                 if (temp.Any(raclEntity => raclEntity.Update == 1))
                                     result |= Operations.Update;

                                 if (temp.Any(raclEntity => raclEntity.Delete == 1))
                                     result |= Operations.Delete;

                                 if (temp.Any(raclEntity => raclEntity.ChangePermission == 1))
                                     result |= Operations.ChangePermission;

                                 if (temp.Any(raclEntity => raclEntity.Execute == 1))
                                     result |= Operations.Execute;

                                 // When enabled, holding the operation named by
                                 // _useAlternativeReadPermission also grants Read. For example,
                                 // with Update selected, an entry with only Update=1 becomes
                                 // Update|Read. If Delete is selected and only Update is held, the
                                 // switch yields 0 and nothing is added.
                                 if (_shouldCheckAltReadPermission)
                                     result |= _useAlternativeReadPermission switch
                                     {
                                         Operations.Update when (result & Operations.Update) == Operations.Update => Operations.Read,
                                         Operations.Delete when (result & Operations.Delete) == Operations.Delete => Operations.Read,
                                         Operations.Execute when (result & Operations.Execute) == Operations.Execute => Operations.Read,
                                         Operations.ChangePermission when (result & Operations.ChangePermission) == Operations.ChangePermission => Operations.Read,
                                         _ => 0
                                     };

                                 return result;
                             });
                        // If no acl entry for envelope's creator, apply owner acl
                        foreach (var role in new[] {_MakeUserRole(g.Key.CreatedBy)})
                            if (!entryDict.ContainsKey(role))
                                entryDict[role] = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;
                        return entryDict;
                    });
                // The roles are copied to a list once, so every Contains check below reads the
                // same snapshot.
                var userRoles = CurrentUser.Roles.ToList();
                // Each envelope's value is the OR of the entries whose role key the current user
                // holds. For example, roles {A, B} with A=Read and B=Update give Read|Update. With
                // no matching role the result is Operations.None.
                return qr.ToDictionary(
                    pair => pair.Key,
                    pair => pair.Value
                        .Where(entry => userRoles.Contains(entry.Key))
                        .Aggregate(Operations.None, (ops, entry) => ops | entry.Value));
            }
        }
        

        /// <summary>
        /// Builds the role-to-operations map for a single envelope. The creator is looked up first,
        /// so this lookup runs even when row ACL is off.
        /// </summary>
        public IReadOnlyDictionary<string, Operations> GetAclEntries<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            var createdBy = _GetNoTrackingEntityCreatedBy<TEntity>(id);
            
            // if row ACL is not enabled, grant everyone and the owner full access
            if (!_dataModelProvider.IsRowAclEnabled<TEntity>())
            {
                // With row ACL off, the map holds exactly two entries: "Everyone" and the
                // creator's role, both with full rights.
                return new Dictionary<string, Operations>
                {
                    {"Everyone", Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute},
                    {_MakeUserRole(createdBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                };
            }
            // When the cache supports the type, a cache miss loads the rows from the database and
            // stores them for later calls. A null cache makes the ?. comparison false, so the else
            // branch reads the database directly. The rows are later keyed by Role with
            // ToDictionary, so two rows with the same role for one id throw ArgumentException.
            IReadOnlyList<IRowAcl> aclEntries;
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                if (!_envelopeCache.TryGetACLs(id, out aclEntries))
                {
                    aclEntries = _dbContext.Set<RowAcl<TEntity>>().Where(acl => acl.RefId == id).ToList();
                    _envelopeCache.SetACLs(id, aclEntries);
                }
            }
            else
                aclEntries = _dbContext.Set<RowAcl<TEntity>>().Where(acl => acl.RefId == id).ToList();
            // ReSharper disable once TooWideLocalVariableScope
            var entryDict = aclEntries.ToDictionary(a => a.Role, a =>
                 {
                     // Each entry is translated on its own. There is no merge across rows, unlike
                     // the grouped path in GetEffectiveOperationsTableAsync.
                     var result = Operations.None;
                     if (a.Read == 1)
                         result |= Operations.Read;

                     if (a.Update == 1)
                         result |= Operations.Update;

                     if (a.Delete == 1)
                         result |= Operations.Delete;

                     if (a.ChangePermission == 1)
                         result |= Operations.ChangePermission;

                     if (a.Execute == 1)
                         result |= Operations.Execute;

                     // This is the same extra-Read rule as in the effective-operations path. It is
                     // applied after all five columns are read, so the check sees the final flags
                     // of this entry.
                     if (_shouldCheckAltReadPermission)
                         result |= _useAlternativeReadPermission switch
                         {
                             Operations.Update when (result & Operations.Update) == Operations.Update => Operations.Read,
                             Operations.Delete when (result & Operations.Delete) == Operations.Delete => Operations.Read,
                             Operations.Execute when (result & Operations.Execute) == Operations.Execute => Operations.Read,
                             Operations.ChangePermission when (result & Operations.ChangePermission) == Operations.ChangePermission => Operations.Read,
                             _ => 0
                         };
                     return result;
                 });

            // if no acl entry for envelope's creator, apply owner acl
            foreach (var role in new[] { _MakeUserRole(createdBy)})
                // ReSharper disable once PossibleNullReferenceException
                if (!entryDict.ContainsKey(role))
                    entryDict[role] = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            // ToDictionary produced a mutable Dictionary, which is why the owner fallback above
            // could add to it before it is returned as read-only.
            return entryDict;
        }
        /// <summary>
        /// Async version of the single-id lookup. It awaits the creator lookup and the ACL query,
        /// and keeps the same cache, duplicate-role and owner-fallback behaviour.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, Operations>> GetAclEntriesAsync<TEntity>(string id)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            _EnsureEntityIdIsNotEmpty(id);
            // The creator is fetched before the row-ACL check because the disabled branch also
            // needs the creator's role.
            string createdBy = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);

            // if row ACL is not enabled, grant everyone and the owner full access
            if (!_dataModelProvider.IsRowAclEnabled<TEntity>())
            {
                return new Dictionary<string, Operations>
                {
                    {"Everyone", Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute},
                    {_MakeUserRole(createdBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                };
            }

            IReadOnlyList<IRowAcl> aclEntries;
            // A cache hit skips the database entirely; a miss awaits the query and stores the
            // result with SetACLs.
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                if (!_envelopeCache.TryGetACLs(id, out aclEntries))
                {
                    aclEntries = await _dbContext.Set<RowAcl<TEntity>>().Where(acl => acl.RefId == id).ToListAsync();
                    _envelopeCache.SetACLs(id, aclEntries);
                }
            }
            else
                aclEntries = await _dbContext.Set<RowAcl<TEntity>>().Where(acl => acl.RefId == id).ToListAsync();
            
            // The rows are keyed by Role, so duplicate roles for the id throw here as in the sync
            // version.
            var entryDict = aclEntries.ToDictionary(a => a.Role, a =>
                     {
                         var result = Operations.None;
                         if (a.Read == 1)
                             result |= Operations.Read;

                         if (a.Update == 1)
                             result |= Operations.Update;

                         if (a.Delete == 1)
                             result |= Operations.Delete;

                         if (a.ChangePermission == 1)
                             result |= Operations.ChangePermission;

                         if (a.Execute == 1)
                             result |= Operations.Execute;

                         // When enabled, Read is added if the entry holds the operation named by
                         // _useAlternativeReadPermission.
                         if (_shouldCheckAltReadPermission)
                             result |= _useAlternativeReadPermission switch
                             {
                                 Operations.Update when (result & Operations.Update) == Operations.Update => Operations.Read,
                                 Operations.Delete when (result & Operations.Delete) == Operations.Delete => Operations.Read,
                                 Operations.Execute when (result & Operations.Execute) == Operations.Execute => Operations.Read,
                                 Operations.ChangePermission when (result & Operations.ChangePermission) == Operations.ChangePermission => Operations.Read,
                                 _ => 0
                             };

                         return result;
                     });

            // if no acl entry for envelope's creator, apply owner acl
            foreach (var role in new[] { _MakeUserRole(createdBy)})
                // ReSharper disable once PossibleNullReferenceException
                if (!entryDict.ContainsKey(role))
                    entryDict[role] = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

            return entryDict;
        }
        /// <summary>
        /// Forwards the envelope's Id. A null envelope throws NullReferenceException before any
        /// lookup.
        /// </summary>
        public IReadOnlyDictionary<string, Operations> GetAclEntries<TEntity>(Envelope<TEntity> envelope)
        {
            return GetAclEntries<TEntity>(envelope.Id);
        }
        /// <summary>
        /// Async counterpart that forwards envelope.Id to the id-based async lookup.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, Operations>> GetAclEntriesAsync<TEntity>(Envelope<TEntity> envelope)
        {
            return await GetAclEntriesAsync<TEntity>(envelope.Id);
        }
        /// <summary>
        /// Builds id to role map for every matching envelope in a single joined query. It does not
        /// use _envelopeCache.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>> GetAclEntriesTable<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            // filter envelopes by given filter
            _EnsureEntityTypeIsValid<TEntity>();
            var envelopes = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking());
            // Here the caller's filter is applied before _ApplyFilter, the reverse of the
            // effective-operations method.
            if (filter != null)
                envelopes = envelopes.Where(filter);

            envelopes = _ApplyFilter(envelopes);
            // With row ACL off, each envelope gets "Everyone" and its creator's role, both with
            // full rights, from a query that reads only Id and CreatedBy.
            if (!_dataModelProvider.IsRowAclEnabled<TEntity>())
            {
                return envelopes.Select(env => new {Id = env.Id, CreatedBy = env.CreatedBy}).ToList().ToDictionary(
                    tup => tup.Id,
                    tup => new Dictionary<string, Operations>
                    {
                        {"Everyone", Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute},
                        {_MakeUserRole(tup.CreatedBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                    } as IReadOnlyDictionary<string, Operations>);
            }

            // The left join keeps envelopes without ACL rows, each as a single row with a null
            // acl.
            var q = from env in envelopes
                join acl in _dbContext.Set<RowAcl<TEntity>>() on env.Id equals acl.RefId into acls
                from acl in acls.DefaultIfEmpty()
                select new { env.Id, env.CreatedBy, acl };
            // Materialized with ToList, then grouped in memory per envelope, keeping Id and
            // CreatedBy together.
            return q.ToList().GroupBy(t => new {t.Id, t.CreatedBy}).ToDictionary(g => g.Key.Id,
                g =>
                {
                    var aclEnumerable = g.Where(g1 => g1.acl != null).Select(g1 => g1.acl).ToList();
                    // With row ACL on but no rows for the envelope, only the creator's role
                    // appears. "Everyone" is not added, unlike the disabled branch.
                    if (!aclEnumerable.Any())
                        return (IReadOnlyDictionary<string, Operations>) new Dictionary<string, Operations>
                        {
                            {_MakeUserRole(g.Key.CreatedBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                        };
                    // There is no grouping by role here, so two rows with the same role on one
                    // envelope throw ArgumentException.
                    var entryDict = aclEnumerable.ToDictionary(
                        a => a.Role,
                        a =>
                        {
                            var result = Operations.None;
                            if (a.Read == 1)
                                result |= Operations.Read;

                            if (a.Update == 1)
                                result |= Operations.Update;

                            if (a.Delete == 1)
                                result |= Operations.Delete;

                            if (a.ChangePermission == 1)
                                result |= Operations.ChangePermission;

                            if (a.Execute == 1)
                                result |= Operations.Execute;

                            // This is the optional extra-Read grant, applied after the five column
                            // checks of this entry.
                            if (_shouldCheckAltReadPermission)
                                result |= _useAlternativeReadPermission switch
                                {
                                    Operations.Update when (result & Operations.Update) == Operations.Update => Operations.Read,
                                    Operations.Delete when (result & Operations.Delete) == Operations.Delete => Operations.Read,
                                    Operations.Execute when (result & Operations.Execute) == Operations.Execute => Operations.Read,
                                    Operations.ChangePermission when (result & Operations.ChangePermission) == Operations.ChangePermission => Operations.Read,
                                    _ => 0
                                };

                            return result;
                        });

                    // if no acl entry for envelope's creator, apply owner acl
                    foreach (var role in new[] { _MakeUserRole(g.Key.CreatedBy)})
                        if (!entryDict.ContainsKey(role))
                            entryDict[role] = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

                    // After the owner fallback, the map has one key per distinct role plus the
                    // creator's role if that role had no entry.
                    return entryDict;
                });
        }

        // Async twin of GetAclEntriesTable, with the same rules.
        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>>> GetAclEntriesTableAsync<TEntity>(Expression<Func<Envelope<TEntity>, bool>> filter)
        {
            _EnsureEntityTypeIsValid<TEntity>();
            // Like the sync table: soft-deleted rows are skipped, the caller's filter is applied,
            // then _ApplyFilter.
            var envelopes = _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking());
            if (filter != null)
                envelopes = envelopes.Where(filter);

            envelopes = _ApplyFilter(envelopes);
            if (!_dataModelProvider.IsRowAclEnabled<TEntity>())
            {
                // With row ACL off, only Id and CreatedBy are awaited; each envelope gets
                // "Everyone" and the creator's role with full rights.
                return (await envelopes.Select(env => new {Id = env.Id, CreatedBy = env.CreatedBy}).ToListAsync()).ToDictionary(
                    tup => tup.Id,
                    tup => new Dictionary<string, Operations>
                    {
                        {"Everyone", Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute},
                        {_MakeUserRole(tup.CreatedBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                    } as IReadOnlyDictionary<string, Operations>);
            }

            // The left join yields a row with a null acl for envelopes without entries, so every
            // filtered envelope keeps a key.
            var q = from env in envelopes
                join acl in _dbContext.Set<RowAcl<TEntity>>() on env.Id equals acl.RefId into acls
                from acl in acls.DefaultIfEmpty()
                select new { env.Id, env.CreatedBy, acl };
            // Grouping and translation run in memory after the single awaited query.
            return (await q.ToListAsync()).GroupBy(t => new {t.Id, t.CreatedBy}).ToDictionary(g => g.Key.Id,
                g =>
                {
                    var aclEnumerable = g.Where(g1 => g1.acl != null).Select(g1 => g1.acl).ToList();
                    // An envelope without entries gets only its creator's role with full rights.
                    if (!aclEnumerable.Any())
                        return (IReadOnlyDictionary<string, Operations>) new Dictionary<string, Operations>
                        {
                            {_MakeUserRole(g.Key.CreatedBy), Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute}
                        };
                    // Keyed by Role without merging, so a duplicate role on one envelope throws
                    // ArgumentException.
                    var entryDict = aclEnumerable.ToDictionary(
                        a => a.Role,
                        a =>
                        {
                            var result = Operations.None;
                            if (a.Read == 1)
                                result |= Operations.Read;

                            if (a.Update == 1)
                                result |= Operations.Update;

                            if (a.Delete == 1)
                                result |= Operations.Delete;

                            if (a.ChangePermission == 1)
                                result |= Operations.ChangePermission;

                            if (a.Execute == 1)
                                result |= Operations.Execute;

                            // Read is added when the entry holds the operation named by
                            // _useAlternativeReadPermission and the check is enabled.
                            if (_shouldCheckAltReadPermission)
                                result |= _useAlternativeReadPermission switch
                                {
                                    Operations.Update when (result & Operations.Update) == Operations.Update => Operations.Read,
                                    Operations.Delete when (result & Operations.Delete) == Operations.Delete => Operations.Read,
                                    Operations.Execute when (result & Operations.Execute) == Operations.Execute => Operations.Read,
                                    Operations.ChangePermission when (result & Operations.ChangePermission) == Operations.ChangePermission => Operations.Read,
                                    _ => 0
                                };

                            return result;
                        });

                    // An explicit entry for the creator's role is kept as is; otherwise that role
                    // gets full rights.
                    foreach (var role in new[] { _MakeUserRole(g.Key.CreatedBy)})
                        if (!entryDict.ContainsKey(role))
                            entryDict[role] = Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute;

                    // The per-envelope map is returned as read-only through its
                    // IReadOnlyDictionary interface.
                    return entryDict;
                });
        }
    }
}
