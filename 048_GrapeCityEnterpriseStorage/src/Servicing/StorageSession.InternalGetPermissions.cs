/*
 * Computes, for each envelope in a query, the operations the current user may perform on it, with
 * an async and a blocking variant that follow the same steps. Each one loads every envelope's id
 * with a flag for whether the current user created it. A second query merges the row ACL entries
 * of the roles in _fixedRoles into one flag set per envelope, and the alternative-read setting can
 * add Read on top. Creators get every operation, and ACL results apply to everyone else.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;

namespace GrapeCity.Enterprise.Storage.Servicing
{
  internal partial class StorageSession : IStorageSession, IDisposable, IExtendedStorageSession, IExtendedStorageSession10282021,
    IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
  {
    private async Task<Dictionary<string, Operations>> InternalGetPermissionsAsync<TEntity>(IQueryable<Envelope<TEntity>> envelopes)
      where TEntity : class, IArtifact
    {
      // This first query loads every envelope's id, so envelopes that have no matching ACL rows
      // still appear in the result.
      var rowAccesses = await envelopes.Select(env => new {Id = env.Id, IsOwner = env.CreatedBy == CurrentUser.Key})
        .ToListAsync();
      // Only ACL rows whose role is in _fixedRoles count, and Max across them means one granting
      // role is enough: role rows with Read 0 and Read 1 give Read = 1.
      var items = await (from env in envelopes
          join acl in _dbContext.Set<RowAcl<TEntity>>().AsNoTracking() on env.Id equals acl.RefId
          where _fixedRoles.Contains(acl.Role)
          group acl by env.Id
          into g
          select new
          {
            Id = g.Key,
            Read = g.Max(gg => gg.Read),
            Update = g.Max(gg => gg.Update),
            Delete = g.Max(gg => gg.Delete),
            ChangePermission = g.Max(gg => gg.ChangePermission),
            Execute = g.Max(gg => gg.Execute)
          }).ToListAsync();
      var queriables = items.Select(
        info =>
        {
          // A flag sets its bit only when its aggregated value is exactly 1.
          var operation = (Operations)0;
          if (info.Read == 1) operation |= Operations.Read;
          if (info.Update == 1) operation |= Operations.Update;
          if (info.Delete == 1) operation |= Operations.Delete;
          if (info.ChangePermission == 1) operation |= Operations.ChangePermission;
          if (info.Execute == 1) operation |= Operations.Execute;
          // When enabled, holding the operation named by _useAlternativeReadPermission also grants
          // Read: with Update configured, an Update-only row becomes Update | Read. Any other
          // configured value adds nothing.
          if (_shouldCheckAltReadPermission)
          {
            bool checkVersion = _useAlternativeReadPermission switch
            {
              Operations.Update => (operation & Operations.Update) == Operations.Update,
              Operations.Delete => (operation & Operations.Delete) == Operations.Delete,
              Operations.Execute => (operation & Operations.Execute) == Operations.Execute,
              Operations.ChangePermission => (operation & Operations.ChangePermission) ==
                                             Operations.ChangePermission,
              _ => false
            };
            if (checkVersion) operation |= Operations.Read;
          }
          return new {Id = info.Id, Permission = operation};
        });
      // Grouping by envelope id makes these keys unique, so this ToDictionary cannot meet a
      // duplicate key.
      var dict = queriables.ToDictionary(info => info.Id, info => info.Permission);
      // Ownership wins over any ACL result, and envelopes that are neither owned nor matched get
      // no operations. Duplicate ids in the envelope query would make ToDictionary throw.
      return rowAccesses.Select(_ =>
      {
        if (_.IsOwner)
          return Tuple.Create(_.Id, Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission |
                               Operations.Execute);
        if (dict.TryGetValue(_.Id, out Operations ops)) return Tuple.Create(_.Id, ops);
        return Tuple.Create(_.Id, (Operations)0);
      }).ToDictionary(info => info.Item1, info => info.Item2);
    }

    /// <summary>
    /// Blocking counterpart of InternalGetPermissionsAsync, with the same two queries and merge
    /// rules; it runs both queries synchronously.
    /// </summary>
    private Dictionary<string, Operations> InternalGetPermissions<TEntity>(IQueryable<Envelope<TEntity>> envelopes)
      where TEntity : class, IArtifact
    {
      var rowAccesses = envelopes.Select(env => new {Id = env.Id, IsOwner = env.CreatedBy == CurrentUser.Key}).ToList();
      var items = (from env in envelopes
          join acl in _dbContext.Set<RowAcl<TEntity>>().AsNoTracking() on env.Id equals acl.RefId
          where _fixedRoles.Contains(acl.Role)
          group acl by env.Id
          into g
          select new
          {
            Id = g.Key,
            Read = g.Max(gg => gg.Read),
            Update = g.Max(gg => gg.Update),
            Delete = g.Max(gg => gg.Delete),
            ChangePermission = g.Max(gg => gg.ChangePermission),
            Execute = g.Max(gg => gg.Execute)
          }).ToList();
      // Same conversion as the async variant: each 1-valued flag sets its bit, then the
      // alternative-read rule may add Read.
      var queriables = items.Select(
        info =>
        {
          var operation = (Operations)0;
          if (info.Read == 1) operation |= Operations.Read;
          if (info.Update == 1) operation |= Operations.Update;
          if (info.Delete == 1) operation |= Operations.Delete;
          if (info.ChangePermission == 1) operation |= Operations.ChangePermission;
          if (info.Execute == 1) operation |= Operations.Execute;
          if (_shouldCheckAltReadPermission)
          {
            bool checkVersion = _useAlternativeReadPermission switch
            {
              Operations.Update => (operation & Operations.Update) == Operations.Update,
              Operations.Delete => (operation & Operations.Delete) == Operations.Delete,
              Operations.Execute => (operation & Operations.Execute) == Operations.Execute,
              Operations.ChangePermission => (operation & Operations.ChangePermission) ==
                                             Operations.ChangePermission,
              _ => false
            };
            if (checkVersion) operation |= Operations.Read;
          }
          return new {Id = info.Id, Permission = operation};
        });
      var dict = queriables.ToDictionary(info => info.Id, info => info.Permission);
      // Creators get the full operation set, others get their ACL result, and unmatched envelopes
      // get Operations.None.
      return rowAccesses.ToDictionary(entry => entry.Id,
        entry => entry.IsOwner
          ? Operations.Read | Operations.Update | Operations.Delete | Operations.ChangePermission |
            Operations.Execute
          : dict.TryGetValue(entry.Id, out Operations ops)
            ? ops
            : Operations.None);
    }
  }
}
