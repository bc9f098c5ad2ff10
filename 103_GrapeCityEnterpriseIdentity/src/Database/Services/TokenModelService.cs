/*
 * Stores and looks up per-user tokens, passing the token, provider, username and tenant id through
 * Protector.Protect before they reach the database. AddTokenAsync saves a row at once, and
 * FindTokenAsync matches rows by protected values. The two removal methods only stage deletions on
 * a context the caller passes in, which must save the changes itself. Lookups by equality work
 * only if Protect gives the same output for the same input.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.IdentityServer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class TokenModelService: ITokenModelService
    {
        private readonly ISDbContext _dbContext;

        public TokenModelService([FromServices] ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the tracked entity as saved, so its fields hold the protected values, not the
        /// plain arguments.
        /// </summary>
        public async Task<Token> AddTokenAsync(string token, string username, string provider, string tenantId)
        {      
            var tokenModel = new Token()
            {
                Id = Protector.Protect(token),
                Provider = Protector.Protect(provider),
                Username = Protector.Protect(username),
                TenantId = Protector.Protect(tenantId),
                Creation = DateTime.UtcNow,
            };

            await _dbContext.Tokens.AddAsync(tokenModel);
            await _dbContext.SaveChangesAsync();
            return tokenModel;
        }

        public async Task<Token?> FindTokenAsync(string username, string provider, string tenantId)
        {
            var protectedUsername = Protector.Protect(username);
            var protectedProvider = Protector.Protect(provider);
            var protectedTenantId = Protector.Protect(tenantId);

            // Oracle treats an empty string as NULL, so when the protected tenant id is null or
            // empty the Oracle branch matches TenantId against NULL rather than the empty value.
            var model = _dbContext.Database.IsOracle()
                       ? string.IsNullOrEmpty(protectedTenantId)
                           ? await _dbContext.Tokens.AsNoTracking().FirstOrDefaultAsync(t => t.Username == protectedUsername && t.Provider == protectedProvider && t.TenantId == null)
                           : await _dbContext.Tokens.AsNoTracking().FirstOrDefaultAsync(t => t.Username == protectedUsername && t.Provider == protectedProvider && t.TenantId == protectedTenantId)
                       : await _dbContext.Tokens.AsNoTracking().FirstOrDefaultAsync(t => t.Username == protectedUsername && t.Provider == protectedProvider && t.TenantId == protectedTenantId);

            // The entity is untracked, so these assignments shape only the result and never the
            // stored row; the plain arguments stand in for the protected columns.
            if (model != null)
            {
                model.Id = Protector.Unprotect(model.Id);
                model.Provider = provider;
                model.Username = username;
                model.TenantId = tenantId;
            }
            return model;
        }

        /// <summary>
        /// Uses the dbContext argument, not the injected one, and stages deletion of the user's
        /// tokens for this provider in every tenant.
        /// </summary>
        public async Task RemoveTokenWithoutSaveAsync(string username, string provider, ISDbContext dbContext)
        {
            var protectedUsername = Protector.Protect(username);
            var protectedProvider = Protector.Protect(provider);
            var tokens = await dbContext.Tokens
                                        .Where(t => t.Username == protectedUsername && t.Provider == protectedProvider)
                                        .ToListAsync();
            dbContext.Tokens.RemoveRange(tokens);
        }

        public async Task RemoveTokenWithoutSaveAsync(List<(string username, string provider)> users, ISDbContext dbContext)
        {
            var usernames = users.Select(u => Protector.Protect(u.username)).ToList();
            // Narrows by username in the database, then keeps exact username-provider pairs in
            // memory: for users [(a, p1)] and stored (a, p1), (a, p2), both are fetched but only
            // (a, p1) is removed.
            var tokens = await dbContext.Tokens
                                        .Where(t => usernames.Contains(t.Username))
                                        .ToListAsync();
            users = users.Select(u => (Protector.Protect(u.username), Protector.Protect(u.provider))).ToList();
            tokens = tokens.Where(t => users.Any(u => u.username == t.Username && u.provider == t.Provider)).ToList();
            dbContext.Tokens.RemoveRange(tokens);
        }
    }
}
