/*
 * Works out which operations the current user may perform on a collection of entity type TEntity,
 * in a synchronous and an asynchronous form that follow the same steps. Superusers, and entity
 * types without collection ACLs, get every operation. Otherwise the plugin's collection ACL table
 * is queried for rows naming this collection and one of the roles in _fixedRoles. The per-role
 * flags are merged so that any matching row granting a flag grants it overall.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing {
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage {
        /// <summary>
        /// Returns the Operations flags for TEntity, combining all matching ACL rows into one
        /// result.
        /// </summary>
        public Operations GetEffectiveCollectionOperations<TEntity>() {
            _EnsureEntityTypeIsValid<TEntity>();
            // Skips the database query entirely when no ACL restriction applies.
            if (CurrentUser.IsSuperUser() || !_dataModelProvider.IsCollectionAclEnabled<TEntity>()) {
                return Operations.All;
            }

            var aclType = _dataModelProvider.GetPluginCollectionAclType<TEntity>();
            var entityTypeName = typeof(TEntity).Name;
            // The filter fixes Collection to one name, so grouping by Collection yields at most
            // one group. That group holds the flag columns of every matching role row.
            var gq = (GetDbSet(aclType) as IQueryable<CollectionAcl>).AsNoTracking()
                .Where(acl => acl.Collection == entityTypeName && _fixedRoles.Contains(acl.Role))
                .GroupBy(acl => acl.Collection, acl => new {
                    acl.Read,
                    acl.Create,
                    acl.Update,
                    acl.Delete,
                    acl.ChangePermission,
                    acl.Execute
                });
            // Max per column merges the roles: with Read values 0 and 1 across two rows, Read
            // becomes 1. When no row matches there is no group, and g is null.
            var g = gq.Select(g => new {
                Read = g.Max(gg => gg.Read),
                Create = g.Max(gg => gg.Create),
                Update = g.Max(gg => gg.Update),
                Delete = g.Max(gg => gg.Delete),
                ChangePermission = g.Max(gg => gg.ChangePermission),
                Execute = g.Max(gg => gg.Execute),
            }).FirstOrDefault();

            // Starts with no operations. Each flag is added only when its merged value equals
            // exactly 1, so a null g leaves the result as no operations.
            var ret = (Operations)0;
            if (g?.Read == 1) {
                ret |= Operations.Read;
            }

            if (g?.Create == 1) {
                ret |= Operations.Create;
            }

            if (g?.Update == 1) {
                ret |= Operations.Update;
            }

            if (g?.Delete == 1) {
                ret |= Operations.Delete;
            }

            if (g?.ChangePermission == 1) {
                ret |= Operations.ChangePermission;
            }

            if (g?.Execute == 1) {
                ret |= Operations.Execute;
            }

            return ret;
        }

        /// <summary>
        /// Asynchronous counterpart of GetEffectiveCollectionOperations, using the same
        /// short-circuit, query and flag mapping.
        /// </summary>
        public async Task<Operations> GetEffectiveCollectionOperationsAsync<TEntity>() {
            _EnsureEntityTypeIsValid<TEntity>();
            if (CurrentUser.IsSuperUser() || !_dataModelProvider.IsCollectionAclEnabled<TEntity>()) {
                return Operations.All;
            }

            var aclType = _dataModelProvider.GetPluginCollectionAclType<TEntity>();
            var entityTypeName = typeof(TEntity).Name;
            var gq = (GetDbSet(aclType) as IQueryable<CollectionAcl>).AsNoTracking()
                .Where(acl => acl.Collection == entityTypeName && _fixedRoles.Contains(acl.Role))
                .GroupBy(acl => acl.Collection, acl => new {
                    acl.Read,
                    acl.Create,
                    acl.Update,
                    acl.Delete,
                    acl.ChangePermission,
                    acl.Execute
                });
            // Runs the aggregate query asynchronously. An empty match again yields null rather
            // than an exception.
            var g = await gq.Select(g => new {
                Read = g.Max(gg => gg.Read),
                Create = g.Max(gg => gg.Create),
                Update = g.Max(gg => gg.Update),
                Delete = g.Max(gg => gg.Delete),
                ChangePermission = g.Max(gg => gg.ChangePermission),
                Execute = g.Max(gg => gg.Execute),
            }).FirstOrDefaultAsync();

            // Like the synchronous version, each flag below is set only when its merged value is
            // exactly 1.
            var ret = (Operations)0;
            if (g?.Read == 1) {
                ret |= Operations.Read;
            }

            if (g?.Create == 1) {
                ret |= Operations.Create;
            }

            if (g?.Update == 1) {
                ret |= Operations.Update;
            }

            if (g?.Delete == 1) {
                ret |= Operations.Delete;
            }

            if (g?.ChangePermission == 1) {
                ret |= Operations.ChangePermission;
            }

            if (g?.Execute == 1) {
                ret |= Operations.Execute;
            }

            return ret;
        }
    }
}
