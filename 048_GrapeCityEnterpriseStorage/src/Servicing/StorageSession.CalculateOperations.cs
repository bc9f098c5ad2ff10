/*
 * Computes, for each envelope in a query, which operations the current user may perform on it. The
 * query runs twice: once for ids and ownership, and once joined to row ACL entries whose role is
 * in the fixed role set. The ACL flags are merged per envelope. Owners get every operation
 * regardless of ACL rows.
 */
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        /// <summary>
        /// Returns a map keyed by envelope id; if the query yields the same id twice, ToDictionary
        /// throws.
        /// </summary>
        private async Task<Dictionary<string, Operations>> CalculateOperationsAsync<TEntity>(IQueryable<Envelope<TEntity>> envelopes)
        {
            var dict = await envelopes
                .Select(env => new { Id = env.Id, IsOwner = env.CreatedBy == CurrentUser.Key })
                .ToListAsync();

            // Taking Max of each flag column grants a flag if any matching row grants it, e.g. one
            // row with Read=1 and another with Update=1 gives Read|Update.
            var infos = (await envelopes
                .Join(
                    _dbContext.Set<RowAcl<TEntity>>().AsNoTracking(),
                    env => env.Id,
                    acl => acl.RefId,
                    (env, acl) => new { env = env, acl = acl })
                .Where(g => _fixedRoles.Contains(g.acl.Role))
                .GroupBy(g => g.env.Id, g => g.acl)
                .Select(g => new
                {
                    Id = g.Key,
                    Read = g.Max(gg => gg.Read),
                    Update = g.Max(gg => gg.Update),
                    Delete = g.Max(gg => gg.Delete),
                    ChangePermission = g.Max(gg => gg.ChangePermission),
                    Execute = g.Max(gg => gg.Execute)
                })
                .ToListAsync())
                .ToDictionary(info => info.Id, info =>
                {
                    // Only a column value of exactly 1 counts as granted; any other value yields
                    // None for that flag.
                    var permission =
                        (Operations)(
                            (info.Read == 1 ? Operations.Read : Operations.None) |
                            (info.Update == 1 ? Operations.Update : Operations.None) |
                            (info.Delete == 1 ? Operations.Delete : Operations.None) |
                            (info.ChangePermission == 1 ? Operations.ChangePermission : Operations.None) |
                            (info.Execute == 1 ? Operations.Execute : Operations.None));

                    // Read can be implied by another held permission chosen by
                    // _useAlternativeReadPermission, e.g. with Delete configured, Delete alone
                    // becomes Read|Delete; unmatched settings add nothing.
                    if (_shouldCheckAltReadPermission)
                    {
                        var hasAlternative = _useAlternativeReadPermission switch
                        {
                            Operations.Update => permission.HasFlag(Operations.Update),
                            Operations.Delete => permission.HasFlag(Operations.Delete),
                            Operations.Execute => permission.HasFlag(Operations.Execute),
                            Operations.ChangePermission => permission.HasFlag(Operations.ChangePermission),
                            _ => false
                        };

                        if (hasAlternative)
                        {
                            permission |= Operations.Read;
                        }
                    }

                    return permission;
                });

            // Ownership overrides ACL results, and envelopes with no fixed-role ACL rows are
            // absent from infos, so they map to None.
            var dict2 = dict.ToDictionary(entry => entry.Id, entry => (
                entry.IsOwner
                    ? Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission | Operations.Execute
                    : infos.TryGetValue(entry.Id, out var per) ? per : Operations.None)
            );

            return dict2;
        }
    }
}
