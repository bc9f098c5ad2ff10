/*
 * Works out which row-level operations the current user may perform on one entity, by combining
 * collection-level permissions with per-row ACL entries. Super users, and types with neither
 * collection nor row ACL enabled, get the full row operation set. Owners get the collection
 * operations limited to that set. For anyone else, the row grants of the roles in _fixedRoles are
 * merged and then intersected with the collection operations, either from ACLs held in
 * _envelopeCache or from a grouped database query.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Text.Json;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing;

internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession,
    IExtendedStorageSession10282021, IExtendedStorageSession11152021,
    IExtendedStorageSession01042022, IExtendedStorageSession01062022,
    ILowLevelStorage
{
    public async Task<Operations> GetOperationsPermittedAsync<TEntity>(string id)
    {
        // Create is not in this set, so no path in this method ever returns it.
        const Operations rowOperations = Operations.Read | Operations.Update | Operations.Delete
            | Operations.ChangePermission | Operations.Execute;

        _EnsureEntityTypeIsValid<TEntity>();
        _EnsureEntityIdIsNotEmpty(id);
        var owner = await _GetNoTrackingEntityCreatedByAsync<TEntity>(id);
        if (CurrentUser.IsSuperUser()) return rowOperations;

        var collectionAclEnabled = _dataModelProvider.IsCollectionAclEnabled<TEntity>();
        var rowAclEnabled = _dataModelProvider.IsRowAclEnabled<TEntity>();
        if (!collectionAclEnabled && !rowAclEnabled) return rowOperations;

        // When collection ACL is off, All lets the final intersection leave the row grants
        // unchanged.
        var collectionOps = collectionAclEnabled
            ? await GetEffectiveCollectionOperationsAsync<TEntity>() : Operations.All;

        // The entity's creator skips row ACL checks and is limited only by collection operations.
        var rowAclApplies = rowAclEnabled && owner != CurrentUser.Key;
        if (!rowAclApplies) return collectionOps & rowOperations;

        if (_envelopeCache?.SupportCache<TEntity>() == true)
        {
            if (!_envelopeCache.TryGetACLs(id, out var acls))
            {
                // All ACL rows for the id are loaded regardless of role and cached that way, so
                // the role filter below runs in memory on every call.
                acls = (await _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
                        .Where(a => a.RefId == id).ToListAsync()).Cast<IRowAcl>()
                        .ToList().AsReadOnly();
                _envelopeCache.SetACLs(id, acls);
            }

            var targetOps = Operations.None;
            // Grants are unioned across roles: one role with Read=1 and another with Update=1 give
            // Read|Update.
            foreach (var acl in acls.Where(a => _fixedRoles.Contains(a.Role)))
            {
                if (acl.Read == 1) targetOps |= Operations.Read;
                if (acl.Update == 1) targetOps |= Operations.Update;
                if (acl.Delete == 1) targetOps |= Operations.Delete;
                if (acl.ChangePermission == 1) targetOps |= Operations.ChangePermission;
                if (acl.Execute == 1) targetOps |= Operations.Execute;
            }

            // Read is added only when every flag in _useAlternativeReadPermission is already
            // granted.
            if (_shouldCheckAltReadPermission && (targetOps & _useAlternativeReadPermission) == _useAlternativeReadPermission)
            {
                targetOps |= Operations.Read;
            }
            return collectionOps & targetOps;
        }

        // Max per column means any matching role with a 1 grants that operation.
        var opsSet = _dbContext.Set<RowAcl<TEntity>>().AsNoTracking()
            .Where(a => a.RefId == id && _fixedRoles.Contains(a.Role))
            .GroupBy(a => a.RefId).Select(g => new
            {
                read = g.Max(a => a.Read),
                update = g.Max(a => a.Update),
                delete = g.Max(a => a.Delete),
                changePermission = g.Max(a => a.ChangePermission),
                execute = g.Max(a => a.Execute)
            });
        var ops = await opsSet.FirstOrDefaultAsync();
        // No matching ACL rows leave ops null, so the user gets no row operations.
        var targetOps1 = ops == null
            ? Operations.None
            : (ops.read == 1 ? Operations.Read : Operations.None)
            | (ops.update == 1 ? Operations.Update : Operations.None)
            | (ops.delete == 1 ? Operations.Delete : Operations.None)
            | (ops.changePermission == 1 ? Operations.ChangePermission : Operations.None)
            | (ops.execute == 1 ? Operations.Execute : Operations.None);
        if (_shouldCheckAltReadPermission)
        {
            // Only a single-flag Update, Delete, Execute or ChangePermission setting adds Read,
            // for example Update granted with Update configured gives Read|Update; other values
            // add nothing.
            switch (_useAlternativeReadPermission)
            {
                case Operations.Update when (targetOps1 & Operations.Update) == Operations.Update:
                case Operations.Delete when (targetOps1 & Operations.Delete) == Operations.Delete:
                case Operations.Execute when (targetOps1 & Operations.Execute) == Operations.Execute:
                case Operations.ChangePermission when (targetOps1 & Operations.ChangePermission) == Operations.ChangePermission:
                    targetOps1 |= Operations.Read;
                    break;
            }
        }
        return collectionOps & targetOps1;
    }
}
