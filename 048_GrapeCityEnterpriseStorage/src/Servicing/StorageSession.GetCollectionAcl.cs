/*
 * Works out which collection-level operations the current user may perform on entity type TEntity,
 * as a flags value. Super users, and types with collection ACL disabled, get every operation.
 * Otherwise the plugin's collection ACL table is queried for rows naming this type and any of the
 * session's fixed roles, and each permission column is combined across roles.
 */
using GrapeCity.Enterprise.Storage.Extension;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.ChangeTracking;

    using GrapeCity.Enterprise.Storage.Facade;
    using GrapeCity.Enterprise.Storage.Models;

    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        public async Task<Facade.Operations> GetCollectionAclAsync<TEntity>()
            where TEntity : class
        {
            this._EnsureEntityTypeIsValid<TEntity>();

            if (this.CurrentUser.IsSuperUser()
                || !this._dataModelProvider.IsCollectionAclEnabled<TEntity>())
            {
                return Facade.Operations.All;
            }

            var pluginCollectionAcl = this._dataModelProvider.GetPluginCollectionAclType<TEntity>();
            // Only the simple type name, without namespace, is matched against the Collection
            // column.
            var entityTypeName = typeof(TEntity).Name;

            // Filtering on one collection leaves at most one group, and Max across it means any
            // matching role granting a permission grants it; for example roles with Read 0 and
            // Read 1 yield Read 1.
            var collectionAcl = await (this.GetDbSet(pluginCollectionAcl) as IQueryable<CollectionAcl>)
                .AsNoTracking()
                .Where(z => z.Collection == entityTypeName && this._fixedRoles.Contains(z.Role))
                .GroupBy(z => z.Collection)
                .Select(z => new
                {
                    Read = z.Max(x => x.Read),
                    Create = z.Max(x => x.Create),
                    Update = z.Max(x => x.Update),
                    Delete = z.Max(x => x.Delete),
                    ChangePermission = z.Max(x => x.ChangePermission),
                    Execute = z.Max(x => x.Execute),
                }
                ).FirstOrDefaultAsync();

            // If no rows matched, collectionAcl is null, every comparison below is false, and no
            // operations are returned.
            var operation = (Facade.Operations)0;
            if (collectionAcl?.Read == 1)
            {
                operation |= Facade.Operations.Read;
            }

            if (collectionAcl?.Create == 1)
            {
                operation |= Facade.Operations.Create;
            }

            if (collectionAcl?.Update == 1)
            {
                operation |= Facade.Operations.Update;
            }

            if (collectionAcl?.Delete == 1)
            {
                operation |= Facade.Operations.Delete;
            }

            if (collectionAcl?.ChangePermission == 1)
            {
                operation |= Facade.Operations.ChangePermission;
            }

            if (collectionAcl?.Execute == 1)
            {
                operation |= Facade.Operations.Execute;
            }

            // Only a column value of exactly 1 sets its flag; any other value counts as denied.
            return operation;
        }
    }
}
