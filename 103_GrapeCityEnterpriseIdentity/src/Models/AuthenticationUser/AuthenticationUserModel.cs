/*
 * Builds the claim set for a signed-in user, with the user's data supplied by a provider-specific
 * subclass. ExtractClaimsAsync first asks the subclass whether the user is valid and returns no
 * claims if it is not. Otherwise it builds fixed identity claims from the abstract properties. It
 * then appends role, custom-property and tenant claims, which it gathers in turn through three
 * protected async hooks.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Models.AuthenticationUser
{
    public abstract class AuthenticationUserModel : IClaimExtractor
    {
        /// <summary>
        /// Kept for subclasses; the base class never reads it itself.
        /// </summary>
        protected ISDbContext _dbContext;

        protected AuthenticationUserModel(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        async Task<IEnumerable<Claim>> ExtractRoleClaimsAsync()
        {
            var roles = await GetRolesAsync();
            // Blank roles are dropped, and duplicates are compared ignoring case, so "Admin" and
            // "admin" give a single "role" claim that keeps the first spelling seen.
            return roles.IsNullOrEmpty() ? Enumerable.Empty<Claim>() :
                roles.Where(r => !string.IsNullOrWhiteSpace(r)).Distinct(System.StringComparer.OrdinalIgnoreCase).Select(r => new Claim("role", r));
        }

        async Task<IEnumerable<Claim>> ExtractCustomPropClaimsAsync()
        {
            var props = await GetCustomPropsAsync();
            // Each key becomes the claim type and each distinct value, compared ignoring case,
            // becomes one claim. A null value becomes an empty string because Claim rejects null
            // values; for example, {"dept": ["HR","hr",null]} yields dept=HR and dept="".
            return props.IsNullOrEmpty() ? Enumerable.Empty<Claim>() :
                props.SelectMany(p => p.Value.Distinct(System.StringComparer.OrdinalIgnoreCase).Select(v => new Claim(p.Key, v == null ? "" : v)));
        }

        async Task<IEnumerable<Claim>> ExtractTenantClaimsAsync()
        {
            var tenant = await GetTenantPropsAsync();
            // Works like the custom properties, but each type is prefixed with "tenant$", so key
            // "region" becomes "tenant$region" and cannot collide with a custom-property key.
            return tenant.IsNullOrEmpty() ? Enumerable.Empty<Claim>() :
                tenant.SelectMany(p => p.Value.Distinct(System.StringComparer.OrdinalIgnoreCase).Select(v => new Claim("tenant$" + p.Key, v == null ? "" : v)));
        }

        /// <summary>
        /// 提取声明
        /// </summary>
        /// <returns></returns>
        public virtual async Task<IEnumerable<Claim>> ExtractClaimsAsync()
        {
            // Validity is checked before any property or hook is read, so an invalid user triggers
            // no role or property lookups.
            var isValidUser = await IsValidUserAsync();
            if (isValidUser)
            {
                // UserId, UserName and Provider get no null fallback, unlike the other properties,
                // so they must be non-null or the Claim constructor throws. The name is emitted
                // twice, under "name" and under the WS identity name URI, so either claim type can
                // be used to find it.
                IEnumerable<Claim> claims = new List<Claim> {
                    new Claim("userid", UserId),
                    new Claim("sub", UserId),
                    new Claim("name", UserName),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", UserName),
                    new Claim("idp", Provider),
                    new Claim("email", this.Email??""),
                    new Claim("family_name", LastName??""),
                    new Claim("given_name", FirstName??""),
                    new Claim("full_name", FullName??""),
                    new Claim("phone_number",Mobile??""),
                    new Claim("avatar",Avatar??"")
                };

                // The three hooks are awaited one after another. The filtering in their returned
                // sequences runs only when the caller enumerates the result.
                claims = claims.Concat(await ExtractRoleClaimsAsync());

                claims = claims.Concat(await ExtractCustomPropClaimsAsync());

                claims = claims.Concat(await ExtractTenantClaimsAsync());

                return claims;
            }
            // An invalid user gets an empty sequence, not null.
            return Enumerable.Empty<Claim>();
        }
        /// <summary>
        /// 验证用户合法性
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> IsValidUserAsync();

        /// <summary>
        /// 所属认证标识
        /// </summary>
        public abstract string Provider { get; }

        /// <summary>
        /// 获取用户身份唯一标识
        /// </summary>
        public abstract string UserId { get; }

        /// <summary>
        /// 获取用户名
        /// </summary>
        public abstract string UserName { get; }

        /// <summary>
        /// 获取名
        /// </summary>
        public abstract string FirstName { get; }

        /// <summary>
        /// 获取姓
        /// </summary>
        public abstract string LastName { get; }

        /// <summary>
        /// 获取全名
        /// </summary>
        public abstract string FullName { get; }

        /// <summary>
        /// 获取邮箱
        /// </summary>
        public abstract string Email { get; }

        /// <summary>
        /// 获取手机号
        /// </summary>
        public abstract string Mobile { get; }

        /// <summary>
        /// 获取头像
        /// </summary>
        public abstract string Avatar { get; }
        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        protected abstract Task<IEnumerable<string>> GetRolesAsync();

        /// <summary>
        /// 获取自定义属性列表
        /// </summary>
        /// <returns></returns>
        protected abstract Task<IDictionary<string, IEnumerable<string>>> GetCustomPropsAsync();

        /// <summary>
        /// 获取租户属性列表
        /// </summary>
        /// <returns></returns>
        protected abstract Task<IDictionary<string, IEnumerable<string>>> GetTenantPropsAsync();
    }
}
