/*
 * Decides whether the current user may perform a set of operations on the collection backing
 * entity type TEntity, with a synchronous and an asynchronous method that follow the same steps.
 * Both return true at once for an empty request, a super user, or a type whose collection ACL is
 * disabled. Otherwise they read the plugin ACL rows for that collection whose role is in the
 * session's fixed roles. A request equal to one of six single operations is answered by an
 * existence query on that flag. Any other request combines the flags across roles with Max and
 * requires every requested bit to be granted.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Options;
using NewLife.Caching;
using CollectionAcl = GrapeCity.Enterprise.Storage.Models.CollectionAcl;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession
    {
        /// <summary>
        /// Grants are unioned across roles per flag, so Read|Update passes when one role row has
        /// Read = 1 and another has Update = 1, even though no single row has both.
        /// </summary>
        public bool HasCollectionPermissions<TEntity>(Operations operations)
        {
            // Runs before the early returns, so its check applies even to None requests and super
            // users.
            _EnsureEntityTypeIsValid<TEntity>();

            // None asks for nothing and is granted; a super user or a type without collection ACLs
            // is not restricted here.
            if (operations == Operations.None ||
                CurrentUser.IsSuperUser() ||
                !_dataModelProvider.IsCollectionAclEnabled<TEntity>())
            {
                return true;
            }

            // Rows are keyed by the CLR short type name, which carries no namespace or generic
            // arguments.
            var aclType = _dataModelProvider.GetPluginCollectionAclType<TEntity>();
            var entityTypeName = typeof(TEntity).Name;

            // The is-not pattern also matches null, so a missing set or one not typed as
            // CollectionAcl denies access.
            if (GetDbSet(aclType) is not IQueryable<CollectionAcl> acls)
            {
                return false;
            }

            // A request equal to exactly one flag needs only one matching role row with that flag
            // equal to 1. AsNoTracking keeps these read-only rows out of the change tracker.
            if (operations == Operations.Read)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Read == 1);
            }

            if (operations == Operations.Update)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Update == 1);
            }

            if (operations == Operations.Create)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Create == 1);
            }

            if (operations == Operations.Delete)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Delete == 1);
            }

            if (operations == Operations.ChangePermission)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.ChangePermission == 1);
            }

            if (operations == Operations.Execute)
            {
                return acls.AsNoTracking().Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .Any(a => a.Execute == 1);
            }

            // Combined requests land here. Grouping by Collection yields at most one group, since
            // the filter fixes the name; Max per flag is 1 when any role grants it. The query
            // gives null when the user's roles have no row for this collection.
            var acl = acls.AsNoTracking()
                .Where(acl => acl.Collection == entityTypeName && _fixedRoles.Contains(acl.Role))
                .GroupBy(acl => acl.Collection)
                .Select(g => new
                {
                    Read = g.Max(acl => acl.Read),
                    Create = g.Max(acl => acl.Create),
                    Update = g.Max(acl => acl.Update),
                    Delete = g.Max(acl => acl.Delete),
                    ChangePermission = g.Max(acl => acl.ChangePermission),
                    Execute = g.Max(acl => acl.Execute),
                })
                .FirstOrDefault();

            // No ACL row for any of the user's roles means no permissions at all.
            if (acl == null)
            {
                return false;
            }

            // Each requested bit is checked against its aggregated flag. Example: Read|Delete with
            // rows (Read 1, Delete 0) and (Read 0, Delete 0) aggregates to Read 1, Delete 0,
            // passes here and is denied at the Delete check.
            if ((operations & Operations.Read) == Operations.Read && acl.Read == 0)
            {
                return false;
            }

            if ((operations & Operations.Create) == Operations.Create && acl.Create == 0)
            {
                return false;
            }

            if ((operations & Operations.Update) == Operations.Update && acl.Update == 0)
            {
                return false;
            }

            if ((operations & Operations.Delete) == Operations.Delete && acl.Delete == 0)
            {
                return false;
            }

            if ((operations & Operations.ChangePermission) == Operations.ChangePermission && acl.ChangePermission == 0)
            {
                return false;
            }

            if ((operations & Operations.Execute) == Operations.Execute && acl.Execute == 0)
            {
                return false;
            }

            // Every requested bit among the six is granted; bits outside these six are not
            // checked.
            return true;
        }

        /// <summary>
        /// Same rules and order as the synchronous method, but the database queries run through EF
        /// Core's async operators so the caller's thread is not blocked while they run.
        /// </summary>
        public async Task<bool> HasCollectionPermissionsAsync<TEntity>(Operations operations)
        {
            _EnsureEntityTypeIsValid<TEntity>();

            if (operations == Operations.None ||
                CurrentUser.IsSuperUser() ||
                !_dataModelProvider.IsCollectionAclEnabled<TEntity>())
            {
                return true;
            }

            var aclType = _dataModelProvider.GetPluginCollectionAclType<TEntity>();
            var entityTypeName = typeof(TEntity).Name;

            // Null or an unsuitable set denies access, as in the synchronous path.
            if (GetDbSet(aclType) is not IQueryable<CollectionAcl> acls)
            {
                return false;
            }

            // Single-flag requests resolve with one AnyAsync existence query.
            if (operations == Operations.Read)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.Read == 1);
            }

            if (operations == Operations.Update)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.Update == 1);
            }

            if (operations == Operations.Create)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.Create == 1);
            }

            if (operations == Operations.Delete)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.Delete == 1);
            }

            if (operations == Operations.ChangePermission)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.ChangePermission == 1);
            }

            if (operations == Operations.Execute)
            {
                return await acls.AsNoTracking()
                    .Where(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role))
                    .AnyAsync(a => a.Execute == 1);
            }

            // Combined requests aggregate per flag with Max across the user's role rows;
            // FirstOrDefaultAsync yields null when no row matches.
            var acl = await acls.AsNoTracking()
                .Where(acl => acl.Collection == entityTypeName && _fixedRoles.Contains(acl.Role))
                .GroupBy(acl => acl.Collection)
                .Select(g => new
                {
                    Read = g.Max(acl => acl.Read),
                    Create = g.Max(acl => acl.Create),
                    Update = g.Max(acl => acl.Update),
                    Delete = g.Max(acl => acl.Delete),
                    ChangePermission = g.Max(acl => acl.ChangePermission),
                    Execute = g.Max(acl => acl.Execute),
                })
                .FirstOrDefaultAsync();

            // No matching rows denies access.
            if (acl == null)
            {
                return false;
            }

            // A requested bit whose aggregated flag is 0 denies the whole request.
            if ((operations & Operations.Read) == Operations.Read && acl.Read == 0)
            {
                return false;
            }

            if ((operations & Operations.Create) == Operations.Create && acl.Create == 0)
            {
                return false;
            }

            if ((operations & Operations.Update) == Operations.Update && acl.Update == 0)
            {
                return false;
            }

            if ((operations & Operations.Delete) == Operations.Delete && acl.Delete == 0)
            {
                return false;
            }

            if ((operations & Operations.ChangePermission) == Operations.ChangePermission && acl.ChangePermission == 0)
            {
                return false;
            }

            if ((operations & Operations.Execute) == Operations.Execute && acl.Execute == 0)
            {
                return false;
            }

            // All requested bits among the six are granted.
            return true;
        }
    }
}
