/*
 * Decides whether the current user may perform a set of operations on one row of TEntity, using
 * that row's ACL entries for the session's fixed roles. Create throws and None is allowed. Super
 * users, entities without row ACL and the row's creator are allowed without any lookup. When the
 * envelope cache supports the entity and role ACL caching is enabled, the row's entries are merged
 * in memory; otherwise a database query is chosen by the requested operation. A configured
 * alternative operation may also count as Read.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Extensions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using NewLife;
using NewLife.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession
    {
        /// <summary>
        /// id is matched against RowAcl.RefId and createdBy against CurrentUser.Key. The method
        /// returns true only when every flag in operations is granted.
        /// </summary>
        bool _HasRowPermissionWithoutExistenceChecking<TEntity>(string id, string createdBy, Operations operations)
        {
            var realOperation = operations;
            // Any request that includes the Create flag throws, even when other flags are combined
            // with it.
            if ((realOperation & Operations.Create) == Operations.Create)
            {
                //创建权限不受 ACL 验证，禁止调用这个操作。
                throw new InvalidCreateOperationException();
            }

            // An empty request asks for nothing, so it passes.
            if (realOperation == Operations.None)
            {
                return true;
            }

            // Row ACL is checked only when all three hold: the user is not a super user, row ACL
            // is enabled for TEntity, and the row was not created by this user.
            if (!CurrentUser.IsSuperUser() && _dataModelProvider.IsRowAclEnabled<TEntity>() && createdBy != CurrentUser.Key)
            {
                // The `== true` comparison treats a null cache as unsupported, so a missing cache
                // falls through to the database queries below.
                if (_envelopeCache?.SupportCache<TEntity>() == true && _roleAclCacheConfig.IsEnabled<TEntity>())
                {

                    // On a miss, every ACL entry of the row is loaded regardless of role and
                    // cached under id alone. The role filter is applied afterwards, so the same
                    // cached list works for any role set.
                    if (!_envelopeCache.TryGetACLs(id, out var acl))
                    {
                        acl = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                            .Where(a => a.RefId == id)
                            .ToList()
                            .Cast<IRowAcl>()
                            .ToList().AsReadOnly();
                        _envelopeCache.SetACLs(id, acl);
                    }


                    // The grants of all matching roles are OR-ed together. For example, role A
                    // with Read=1 and role B with Update=1 give Read|Update.
                    Operations granted = Operations.None;
                    foreach (IRowAcl aclEntry in acl.Where(x =>
                                 _fixedRoles.Contains(x.Role)))
                    {
                        if (aclEntry.Read == 1)
                        {
                            granted |= Operations.Read;
                        }

                        if (aclEntry.Update == 1)
                        {
                            granted |= Operations.Update;
                        }

                        if (aclEntry.Delete == 1)
                        {
                            granted |= Operations.Delete;
                        }

                        if (aclEntry.ChangePermission == 1)
                        {
                            granted |= Operations.ChangePermission;
                        }

                        if (aclEntry.Execute == 1)
                        {
                            granted |= Operations.Execute;
                        }
                    }

                    // If every flag of the alternative setting was granted, Read is added. For
                    // example, with the setting Update and granted Update, a Read|Update request
                    // passes.
                    if (_shouldCheckAltReadPermission &&
                        (granted & _useAlternativeReadPermission) == _useAlternativeReadPermission)
                    {
                        granted |= Operations.Read;
                    }

                    // Every requested flag must be granted. A request for Read|Delete against
                    // granted Read|Update yields Read, which differs from the request, so the
                    // result is false.
                    return (operations & granted) == operations;
                }
                
                // For a single requested operation, one Any query decides the result over the
                // row's entries for the fixed roles.
                var aclExist = false;
                if (realOperation == Operations.Read)
                {
                    if (_shouldCheckAltReadPermission)
                    {
                        // The Read=1 condition is widened with OrElse by the alternative column. A
                        // setting of Read, or a value no case matches, keeps the condition as Read
                        // only.
                        Expression<Func<RowAcl<TEntity>, bool>> predicate = a => a.Read == 1;
                        switch (_useAlternativeReadPermission)
                        {
                            case Operations.Read:
                                break;
                            case Operations.Update:
                                predicate = 
                                    predicate.OrElse(a=>a.Update == 1);
                                break;
                            case Operations.Delete:
                                predicate = 
                                    predicate.OrElse(a=>a.Delete == 1);
                                break;
                            case Operations.Execute:
                                predicate = 
                                    predicate.OrElse(a=>a.Execute == 1);
                                break;
                            case Operations.ChangePermission:
                                predicate = 
                                    predicate.OrElse(a=>a.ChangePermission == 1);
                                break;
                        }
                        
                        // One entry matching the widened condition is enough to grant Read.
                        aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                            .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                            .Where(predicate)
                            .Any();
                    }
                    else
                    {
                        aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                            .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                            .Any(a => a.Read == 1);
                    }
                }
                else if (realOperation == Operations.Update)
                {
                    aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                        .Any(a => a.Update == 1);
                }
                else if (realOperation == Operations.Delete)
                {
                    aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Delete == 1);
                }
                else if (realOperation == Operations.ChangePermission)
                {
                    aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                    .Any(a => a.ChangePermission == 1);
                }
                else if (realOperation == Operations.Execute)
                {
                    aclExist = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Execute == 1);
                }
                else
                {
                    // For a combined request, each flag becomes a threshold: 1 if requested, 0 if
                    // not. A threshold of 0 accepts any stored value that is not negative.
                    int read = ((operations & Operations.Read) == Operations.Read) ? 1 : 0;
                    int update = ((operations & Operations.Update) == Operations.Update) ? 1 : 0;
                    int delete = ((operations & Operations.Delete) == Operations.Delete) ? 1 : 0;
                    int changePermission = ((operations & Operations.ChangePermission) ==
                                            Operations.ChangePermission)
                        ? 1
                        : 0;
                    int execute = ((operations & Operations.Execute) == Operations.Execute) ? 1 : 0;

                    // Every entry shares RefId id, so there is at most one group. Its per-column
                    // Max merges grants across roles the way the cache path does. With no entries
                    // there is no group and every Any below is false.
                    var queryable = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id && _fixedRoles.Contains(
                                a.Role)).GroupBy(a => a.RefId,
                            (k, g) => new
                            {
                                Read = g.Max(gg => gg.Read),
                                Update = g.Max(gg => gg.Update),
                                Delete = g.Max(gg => gg.Delete),
                                ChangePermission = g.Max(gg => gg.ChangePermission),
                                Execute = g.Max(gg => gg.Execute)
                            });

                    // With an alternative setting, the Read threshold is also met when the
                    // alternative column reaches it. For example, a request for Read|Delete with
                    // the setting Update passes on a group with Read=0, Update=1, Delete=1.
                    if (_shouldCheckAltReadPermission)
                    {
                        switch (_useAlternativeReadPermission)
                        {
                            case Operations.Read:
                                return queryable.Any(g =>
                                    g.Read >= read && g.Update >= update && g.Delete >= delete &&
                                    g.ChangePermission >= changePermission && g.Execute >= execute);
                            case Operations.Update:
                                // All other thresholds are still checked against their own
                                // columns. Only the read term accepts the alternative column.
                                return queryable.Any(g =>
                                    (g.Read >= read || g.Update >= read) && g.Update >= update &&
                                    g.Delete >= delete && g.ChangePermission >= changePermission &&
                                    g.Execute >= execute);
                            case Operations.Delete:
                                return queryable.Any(g =>
                                    (g.Read >= read || g.Delete >= read) && g.Update >= update &&
                                    g.Delete >= delete && g.ChangePermission >= changePermission &&
                                    g.Execute >= execute);
                            case Operations.Execute:
                                return queryable.Any(g =>
                                    (g.Read >= read || g.Execute >= read) && g.Update >= update &&
                                    g.Delete >= delete && g.ChangePermission >= changePermission &&
                                    g.Execute >= execute);
                            case Operations.ChangePermission:
                                return queryable.Any(g =>
                                    (g.Read >= read || g.ChangePermission >= read) && g.Update >= update &&
                                    g.Delete >= delete && g.ChangePermission >= changePermission &&
                                    g.Execute >= execute);
                        }
                    }

                    // Reached without an alternative setting, or when the setting matches no case
                    // above. Each column must meet its own threshold. For example, a Read|Update
                    // request fails on a group with Read=1, Update=0.
                    return queryable.Any(g =>
                        g.Read >= read && g.Update >= update && g.Delete >= delete &&
                        g.ChangePermission >= changePermission && g.Execute >= execute);
                }

                // Holds the single-operation query result. It stays false when no matching entry
                // grants that operation.
                return aclExist;
            }

            // Reached only when ACL checking did not apply.
            return true;
        }
    }
}
