/*
 * Turns a signed-in user into the list of claims issued for that user, with a subclass supplying
 * the data for one identity provider. Subclasses provide the profile fields, a validity check and
 * three lookups: roles, custom props and tenant props. ExtractClaimsAsync first calls
 * IsValidUserAsync, then joins fixed profile claims with the claims built from each lookup. An
 * invalid user yields no claims at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Models
{
    public abstract class AuthenticationUserModel : IClaimExtractor
    {
        /// <summary>
        /// The subclass constructor passes this in and it stays available to subclasses; nothing in
        /// this class reads it.
        /// </summary>
        protected ISDbContext _dbContext;
        public abstract string Provider { get; }

        public abstract string UserId { get; }
        public abstract string UserName { get; }
        public abstract string FirstName { get; }
        public abstract string LastName { get; }
        public abstract string FullName { get; }
        public abstract string Email { get; }
        public abstract string Mobile { get; }
        public abstract string Avatar { get; }

        public abstract Task<bool> IsValidUserAsync();

        protected abstract Task<IEnumerable<string>> GetRolesAsync();
        protected abstract Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync();
        protected abstract Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync();

        protected AuthenticationUserModel(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Blank or whitespace roles are dropped, and duplicates that differ only by case are
        /// merged, keeping the first spelling: ["Admin", "admin", " "] gives one "role" claim with
        /// the value "Admin". A null or empty role list gives no claims.
        /// </summary>
        private async Task<IEnumerable<Claim>> ExtractRoleClaimsAsync()
        {
            var roles = await GetRolesAsync();
            return roles.IsNullOrEmpty() ? Enumerable.Empty<Claim>() : roles
                .Where(r => !string.IsNullOrWhiteSpace(r))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(r => new Claim("role", r));
        }

        private async Task<IEnumerable<Claim>> ExtractCustomPropClaimsAsync()
        {
            var props = await GetCustomPropsAsync();
            // Each key becomes the claim type for every distinct value under it, compared
            // case-insensitively; a null value is emitted as an empty string rather than skipped.
            return props.IsNullOrEmpty() ? Enumerable.Empty<Claim>() : props
                .SelectMany(p => p.Value.Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(v => new Claim(p.Key, v ?? "")));
        }

        private async Task<IEnumerable<Claim>> ExtractTenantClaimsAsync()
        {
            var props = await GetTenantPropsAsync();
            // Works like the custom props, but the claim type gets a "tenant$" prefix, so key
            // "org" with value "A" yields claim type "tenant$org".
            return props.IsNullOrEmpty() ? Enumerable.Empty<Claim>() : props
                .SelectMany(p => p.Value.Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(v => new Claim($"tenant${p.Key}", v ?? "")));
        }

        public virtual async Task<IEnumerable<Claim>> ExtractClaimsAsync()
        {
            if(await IsValidUserAsync())
            {
                // UserId is written both as "userid" and as "sub", and UserName both as "name" and
                // as ClaimTypes.Name. Optional fields fall back to "", so each profile claim is
                // present for a valid user. The three lookups are awaited one after another, with
                // roles first.
                IEnumerable<Claim> claims = new List<Claim>
                {
                    new Claim("userid", UserId),
                    new Claim("sub", UserId),
                    new Claim("name", UserName),
                    new Claim(ClaimTypes.Name, UserName),
                    new Claim("idp", Provider),
                    new Claim("email", Email ?? ""),
                    new Claim("family_name", LastName ?? ""),
                    new Claim("given_name", FirstName ?? ""),
                    new Claim("full_name", FullName ?? ""),
                    new Claim("phone_number", Mobile ?? ""),
                    new Claim("avatar", Avatar ?? ""),
                }.Concat(await ExtractRoleClaimsAsync())
                .Concat(await ExtractCustomPropClaimsAsync())
                .Concat(await ExtractTenantClaimsAsync());
                return claims;
            }

            return Enumerable.Empty<Claim>();
        }
    }
}
