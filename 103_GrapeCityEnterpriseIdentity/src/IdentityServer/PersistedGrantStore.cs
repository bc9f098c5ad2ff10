/*
 * Keeps IdentityServer persisted grants in the Grants table of ISDbContext, converting between
 * GrantModel rows and PersistedGrant objects. Filtered reads and removals load the whole table and
 * filter in memory. Most removals log database update failures as warnings rather than throwing.
 * StoreAsync inserts or updates a grant, with up to three save attempts.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class PersistedGrantStore : IPersistedGrantStore
    {
        private readonly ISDbContext _dbContext;
        private readonly ILogger<PersistedGrantStore> _logger;

        public PersistedGrantStore(ISDbContext dbContext, ILogger<PersistedGrantStore> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<IEnumerable<PersistedGrant>> GetAllAsync(PersistedGrantFilter filter)
        {
            // Every grant is read untracked and filtering happens in memory, so cost grows with
            // table size. A null filter, or empty filter fields, returns everything.
            var grants = await _dbContext.Grants.AsNoTracking().ToListAsync();

            IEnumerable<GrantModel> query = grants;
            if (filter != null)
            {
                if (!string.IsNullOrEmpty(filter.Type))
                {
                    query = query.Where(g => g.Type == filter.Type);
                }
                if (!string.IsNullOrEmpty(filter.ClientId))
                {
                    query = query.Where(g => g.ClientId == filter.ClientId);
                }
                if (!string.IsNullOrEmpty(filter.SubjectId))
                {
                    query = query.Where(g => g.SubjectId == filter.SubjectId);
                }
            }

            // The projection is lazy and runs when the caller enumerates the result.
            return query.Select(g => g.ToPersistedGrant());
        }

        public Task<IEnumerable<PersistedGrant>> GetAllAsync(string subjectId) => GetAllAsync(new PersistedGrantFilter { SubjectId = subjectId });

        public async Task<PersistedGrant> GetAsync(string key)
        {
            // FindAsync looks up by primary key, and an absent key gives null.
            var grant = await _dbContext.Grants.FindAsync(key);
            return grant?.ToPersistedGrant();
        }

        public async Task RemoveAllAsync(string subjectId, string clientId)
        {
            // Failures while saving are logged and swallowed, so the caller cannot tell whether
            // rows were removed.
            var removals = _dbContext.Grants.Where(g => g.SubjectId == subjectId && g.ClientId == clientId);
            _dbContext.RemoveRange(removals);
            try
            {
                await _dbContext.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                _logger?.LogWarning($"exception removing persisted grants with subjectId='{subjectId}' and clientId='{clientId}' in database: {e.Message}");
            }
        }

        public async Task RemoveAllAsync(string subjectId, string clientId, string type)
        {
            var removals = _dbContext.Grants.Where(g => g.SubjectId == subjectId && g.ClientId == clientId && g.Type == type);
            _dbContext.RemoveRange(removals);
            try
            {
                await _dbContext.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                _logger?.LogWarning($"exception removing persisted grants with subjectId='{subjectId}', clientId='{clientId}' and type='{type}' in database: {e.Message}");
            }
        }

        public async Task RemoveAllAsync(PersistedGrantFilter filter)
        {
            // Loaded with tracking, unlike GetAllAsync, because entities must be tracked to be
            // deleted. An empty filter deletes every grant.
            var grants = await _dbContext.Grants.ToListAsync();

            IEnumerable<GrantModel> query = grants;
            if (filter != null)
            {
                if (!string.IsNullOrEmpty(filter.Type))
                {
                    query = query.Where(g => g.Type == filter.Type);
                }
                if (!string.IsNullOrEmpty(filter.ClientId))
                {
                    query = query.Where(g => g.ClientId == filter.ClientId);
                }
                if (!string.IsNullOrEmpty(filter.SubjectId))
                {
                    query = query.Where(g => g.SubjectId == filter.SubjectId);
                }
            }
            // Nothing is saved when no grant matches. Save failures here propagate to the caller.
            if (query.Any())
            {
                _dbContext.Grants.RemoveRange(query);
                await _dbContext.SaveChangesAsync();
            }
        }

        public async Task RemoveAsync(string key)
        {
            // A missing key is a no-op.
            var grant = await _dbContext.Grants.FindAsync(key);
            if (grant != null)
            {
                _dbContext.Grants.Remove(grant);
                try
                {
                    await _dbContext.SaveChangesAsync();
                }
                catch (DbUpdateException e)
                {
                    _logger?.LogWarning("exception removing persisted grants with key='" + key + "' in database: " + e.Message);
                }
            }
        }

        public async Task StoreAsync(PersistedGrant grant)
        {
            // A new row is added when the key is not found; otherwise the tracked row is updated
            // from the grant.
            var item = await _dbContext.Grants.FindAsync(grant.Key);
            if (item == null)
            {
                await _dbContext.Grants.AddAsync(new GrantModel(grant));
            }
            else
            {
                item.Update(grant);
                _dbContext.Grants.Update(item);
            }

            var tryCount = 0;
            // tryCount++ < 3 compares before incrementing, giving three save attempts. After the
            // third failure the loop ends quietly without rethrowing.
            while (tryCount++ < 3)
            {
                try
                {
                    await _dbContext.SaveChangesAsync();
                }
                catch (DbUpdateException e)
                {
                    var error = e.InnerException == null ? e.Message : e.InnerException.Message;
                    _logger?.LogError("exception updating persisted grant with key='" + grant.Key + "' in database: " + error);
                    foreach (var entry in e.Entries)
                    {
                        _logger?.LogWarning($"update entry '{entry.Entity.GetType().Name}' with state '{entry.State.ToString()}' failed.");
                        // For grant rows, the original values are reset to the database's current
                        // values. The next attempt's concurrency check then compares against what
                        // is stored now, and the pending changes overwrite it. Any other entity
                        // type stops with NotSupportedException.
                        if (entry.Entity is GrantModel)
                        {
                            var databaseValues = entry.GetDatabaseValues();
                            entry.OriginalValues.SetValues(databaseValues);
                        }
                        else
                        {
                            throw new NotSupportedException("Don't know how to handle concurrency conflicts for " + entry.Metadata.Name + ".");
                        }
                    }
                    continue;
                }
                // Reached only when SaveChangesAsync succeeded.
                break;
            }
        }
    }
}
