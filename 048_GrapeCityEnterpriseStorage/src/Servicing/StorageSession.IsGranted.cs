/*
 * Decides whether the current user may perform the requested operations on an entity type's
 * collection, using rows from that type's collection ACL set that match the entity's type name and
 * a role in the session's _fixedRoles. A single operation needs one such row that grants it. For a
 * combination of flags, grants are merged across roles, and every requested flag must be granted
 * somewhere.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using static GrapeCity.Enterprise.Storage.Facade.Operations;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Returns true when access is allowed. It checks only collection-level rows and never
        /// looks at individual entities.
        /// </summary>
        public async Task<bool> IsGrantedAsync<TEntity>(Operations operations) where TEntity : class
        {
            _EnsureEntityTypeIsValid<TEntity>();
            // With None, a super user, or collection ACL disabled for this type, it grants access
            // without touching the database.
            if (operations == None || CurrentUser.IsSuperUser() || !_dataModelProvider.IsCollectionAclEnabled<TEntity>())
                return true;
            // The ACL entity type comes from the data model provider, so different entities may
            // read from different ACL tables.
            var collectionAclType = _dataModelProvider.GetPluginCollectionAclType<TEntity>();
            var entityTypeName = typeof(TEntity).Name;
            // Rows are matched by the CLR type's simple name, so the Collection values must hold
            // that name exactly.
            var set = (GetDbSet(collectionAclType) as IQueryable<CollectionAcl>);

            // Each exact single-flag value runs one EXISTS-style query over rows that have that
            // flag set to 1.
            if (operations == Retrieve)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.Read == 1));
            if (operations == Update)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.Update == 1));
            if (operations == Create)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.Create == 1));
            if (operations == Delete)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.Delete == 1));
            if (operations == ChangePermission)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.ChangePermission == 1));
            if (operations == Execute)
                return await set.AsNoTracking().AnyAsync(a => a.Collection == entityTypeName && _fixedRoles.Contains(a.Role) && (a.Execute == 1));

            // For combined flags, each permission is reduced to its maximum over the matching
            // rows. For example, with Read|Update, where role A has Read=1, Update=0 and role B
            // has Read=0, Update=1, both maxima are 1 and access is granted.
            var acls = await set.AsNoTracking()
                .Where(acl => acl.Collection == entityTypeName && _fixedRoles.Contains(acl.Role))
                .GroupBy(acl => acl.Collection)
                .Select(acl => new
                {
                    Read = acl.Max(a => a.Read),
                    Create = acl.Max(a => a.Create),
                    Update = acl.Max(a => a.Update),
                    Delete = acl.Max(a => a.Delete),
                    ChangePermission = acl.Max(a => a.ChangePermission),
                    Execute= acl.Max(a=>a.Execute)
                })
                .FirstOrDefaultAsync();
            // No matching row means no role has any grant for this collection.
            if (acls == null)
                return false;
            // Each requested flag fails the check when its merged value is 0.
            if ((operations & Read) == Read && acls.Read == 0)
                return false;
            if ((operations & Create) == Create && acls.Create == 0)
                return false;
            if ((operations & Update) == Update && acls.Update == 0)
                return false;
            if ((operations & Delete) == Delete && acls.Delete == 0)
                return false;
            if ((operations & ChangePermission) == ChangePermission && acls.ChangePermission == 0)
                return false;
            if ((operations & Execute) == Execute && acls.Execute == 0)
                return false;
            // Every requested flag was granted by at least one of the user's roles.
            return true;
        }
    }
}
