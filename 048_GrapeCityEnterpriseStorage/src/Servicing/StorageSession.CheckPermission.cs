/*
 * Decides whether the current user may perform a requested set of operations on one row of an
 * entity type, using that row's ACL entries restricted to the session's fixed roles. A Create
 * request throws. Trivial cases return early: no operations requested, a super user, an entity
 * without row ACL, or the row's creator. When the envelope cache supports the entity, all of the
 * row's ACL entries are loaded once, cached, and their flags are combined in memory. Otherwise a
 * database query is built per request, and an optional alternative permission can count as Read in
 * both paths.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Extensions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using GrapeCity.Enterprise.Storage.Providers.Servicing;
using GrapeCity.Enterprise.Storage.Facade.Internals.Servicing;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using IsolationLevel = System.Data.IsolationLevel;
using GrapeCity.Enterprise.Storage.Facade.Internals;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal partial class StorageSession :
    IStorageSession,
    IDisposable,
    IExtendedStorageSession,
    IExtendedStorageSession10282021,
    IExtendedStorageSession11152021,
    IExtendedStorageSession01042022,
    IExtendedStorageSession01062022,
    ILowLevelStorage
{
    public async ValueTask<bool> CheckPermissionAsync<TEntity>(string id, Operations operations, string createdBy)
    {
        // Create is tested before anything else, so a mixed request such as Read|Create throws
        // rather than being checked for its Read part.
        if ((operations & Operations.Create) == Operations.Create)
        {
            throw new InvalidCreateOperationException();
        }
        // Nothing is requested, so nothing has to be granted; this also keeps None out of the
        // switch below.
        if (operations == Operations.None)
        {
            return true;
        }

        // These grants skip the ACL lookup entirely, so a creator or super user passes even when
        // the row has no ACL entries at all.
        if (this.CurrentUser.IsSuperUser() || !_dataModelProvider.IsRowAclEnabled<TEntity>() || createdBy == this.CurrentUser.Key)
        {
            return true;
        }

        // A null cache makes the expression false, so the database path is taken.
        if (_envelopeCache?.SupportCache<TEntity>() ?? false)
        {
            // On a miss, every entry for the row is loaded regardless of role, so the cached list
            // holds no role filter; the role filter is applied in the loop below.
            if (!_envelopeCache.TryGetACLs(id, out IReadOnlyList<IRowAcl> acl))
            {
                acl = (await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                .Where(a => a.RefId == id)
                .ToListAsync()).Cast<IRowAcl>().ToList().AsReadOnly();
                // Even an empty list is cached, so a row without entries is not queried again
                // while the cache keeps it.
                _envelopeCache.SetACLs(id, acl);
            }

            // Flags are unioned across all entries whose role is in the fixed roles, and only a
            // flag value of exactly 1 grants. For example, role A with Read=1 and role B with
            // Delete=1 give Read|Delete.
            var actual = Operations.None;
            foreach (var entry in acl.Where(a => _fixedRoles.Contains(a.Role)))
            {
                if (entry.Read == 1) actual |= Operations.Read;
                if (entry.Update == 1) actual |= Operations.Update;
                if (entry.Delete == 1) actual |= Operations.Delete;
                if (entry.ChangePermission == 1) actual |= Operations.ChangePermission;
                if (entry.Execute == 1) actual |= Operations.Execute;
            }

            // When the alternative flag is granted, Read is granted too. For example, with the
            // alternative set to Update and one entry having only Update=1, actual becomes
            // Update|Read.
            if (_shouldCheckAltReadPermission && (actual & _useAlternativeReadPermission) == _useAlternativeReadPermission)
            {
                actual |= Operations.Read;
            }

            // Every requested bit must be granted. For example, a request for Read|Delete against
            // actual Read|Update returns false because Delete is missing.
            return (operations & actual) == operations;
        }
        else
        {
            bool result;
            // A request for exactly one operation runs a single existence query. Any combination
            // of operations falls to the default case, which aggregates across entries.
            switch (operations)
            {
                case Operations.Read:
                    if (_shouldCheckAltReadPermission)
                    {
                        // The predicate starts as Read only and is widened with the configured
                        // alternative flag. For a value not listed in the switch, only Read
                        // counts.
                        Expression<Func<RowAcl<TEntity>, bool>> expr = a => a.Read == 1;
                        switch (_useAlternativeReadPermission)
                        {
                            case Operations.Update:
                                expr = expr.OrElse(a => a.Update == 1);
                                break;
                            case Operations.Delete:
                                expr = expr.OrElse(a => a.Delete == 1);
                                break;
                            case Operations.Execute:
                                expr = expr.OrElse(a => a.Execute == 1);
                                break;
                            case Operations.ChangePermission:
                                expr = expr.OrElse(a => a.ChangePermission == 1);
                                break;
                        }
                        // The result is true when some entry for the row with a fixed role has
                        // Read or the alternative flag set to 1.
                        result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                            .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                            .Where(expr)
                            .AnyAsync();
                    }
                    else
                    {
                        // Without the alternative setting, only an explicit Read=1 on a fixed-role
                        // entry grants Read.
                        result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                             .Where(a => a.RefId == id
                                && _fixedRoles.Contains(a.Role))
                            .Where(a => a.Read == 1)
                            .AnyAsync();
                    }

                    break;
                // The remaining single-operation cases each test their own flag only; the
                // alternative read setting never affects them.
                case Operations.Update:
                    result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                            .Where(a => a.Update == 1)
                        .AnyAsync();
                    break;
                case Operations.Delete:
                    result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                            .Where(a => a.Delete == 1)
                        .AnyAsync();
                    break;
                case Operations.ChangePermission:
                    result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                            .Where(a => a.ChangePermission == 1)
                        .AnyAsync();
                    break;
                case Operations.Execute:
                    result = await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                            .Where(a => a.Execute == 1)
                        .AnyAsync();
                    break;
                default:
                    // Each requested bit becomes a threshold of 1 and each unrequested bit a
                    // threshold of 0. For example, Read|Execute gives read=1, execute=1 and 0 for
                    // the rest.
                    var read = (operations & Operations.Read) == Operations.Read ? 1 : 0;
                    var update = (operations & Operations.Update) == Operations.Update ? 1 : 0;
                    var delete = (operations & Operations.Delete) == Operations.Delete ? 1 : 0;
                    var changePermission = (operations & Operations.ChangePermission) == Operations.ChangePermission ? 1 : 0;
                    var execute = (operations & Operations.Execute) == Operations.Execute ? 1 : 0;
                    // Because RefId is already fixed to id, grouping yields at most one group.
                    // Taking Max of each flag in the group unions permissions across roles,
                    // matching the in-memory path. A row with no matching entries forms no group,
                    // so the result is false.
                    var acls = _dbContext.Set<RowAcl<TEntity>>()
                        .AsNoTracking()
                        .Where(a => a.RefId == id
                               && _fixedRoles.Contains(a.Role))
                        .GroupBy(a => a.RefId, a => new { a.Read, a.Update, a.Delete, a.ChangePermission, a.Execute });
                    if (_shouldCheckAltReadPermission)
                    {
                        switch (_useAlternativeReadPermission)
                        {
                            case Operations.Update:
                                // The Read threshold is met by either the Read or the Update
                                // maximum. For example, a request for Read|Delete with role A
                                // Update=1 and role B Delete=1 passes: Max(Update)=1 ≥ 1 and
                                // Max(Delete)=1 ≥ 1.
                                result = await acls.Where(g => (g.Max(gg => gg.Read) >= read || g.Max(gg => gg.Update) >= read)
                                    && g.Max(gg => gg.Update) >= update
                                    && g.Max(gg => gg.Delete) >= delete
                                    && g.Max(gg => gg.ChangePermission) >= changePermission
                                    && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                                break;
                            case Operations.Delete:
                                // The same pattern applies here, with Delete allowed to stand in
                                // for Read. A request that excludes Read has read=0, which leaves
                                // that clause unconstrained for flag values of 0 or more.
                                result = await acls.Where(g => (g.Max(gg => gg.Read) >= read || g.Max(gg => gg.Delete) >= read)
                                    && g.Max(gg => gg.Update) >= update
                                    && g.Max(gg => gg.Delete) >= delete
                                    && g.Max(gg => gg.ChangePermission) >= changePermission
                                    && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                                break;
                            case Operations.Execute:
                                result = await acls.Where(g => (g.Max(gg => gg.Read) >= read || g.Max(gg => gg.Execute) >= read)
                                    && g.Max(gg => gg.Update) >= update
                                    && g.Max(gg => gg.Delete) >= delete
                                    && g.Max(gg => gg.ChangePermission) >= changePermission
                                    && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                                break;
                            case Operations.ChangePermission:
                                result = await acls.Where(g => (g.Max(gg => gg.Read) >= read || g.Max(gg => gg.ChangePermission) >= read)
                                    && g.Max(gg => gg.Update) >= update
                                    && g.Max(gg => gg.Delete) >= delete
                                    && g.Max(gg => gg.ChangePermission) >= changePermission
                                    && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                                break;
                            // For an alternative value not matched above, no substitution happens
                            // and each flag must meet its own threshold.
                            default:
                                result = await acls.Where(g => g.Max(gg => gg.Read) >= read
                                    && g.Max(gg => gg.Update) >= update
                                    && g.Max(gg => gg.Delete) >= delete
                                    && g.Max(gg => gg.ChangePermission) >= changePermission
                                    && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                                break;
                        }
                    }
                    else
                    {
                        // Without the alternative setting, every requested flag must reach 1 in at
                        // least one fixed-role entry. The flags may come from different entries,
                        // because each maximum is taken separately.
                        result = await acls.Where(g => g.Max(gg => gg.Read) >= read
                            && g.Max(gg => gg.Update) >= update
                            && g.Max(gg => gg.Delete) >= delete
                            && g.Max(gg => gg.ChangePermission) >= changePermission
                            && g.Max(gg => gg.Execute) >= execute).AnyAsync();
                    }
                    break;
            }

            // Only the database path reaches this point; the cached path returned earlier.
            return result;
        }
    }
}
