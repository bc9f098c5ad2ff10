using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;

namespace GrapeCity.Enterprise.Identity.Utility
{
    /// <summary>
    /// Extension forms of the shared helpers.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IgnoreCaseEquals(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsGlobalTenant(this string tenantId) => Util.IsGlobalTenant(tenantId);

        public static IEnumerable<string> ReviseTenantPaths(this IEnumerable<string> paths) => Util.ReviseTenantPaths(paths);

        public static string BuildExternalUserId(this string externalUserId, string provider) => ExternalLoginProviderHelper.BuildExternalUserId(externalUserId, provider);

        public static string BuildExternalUserId(this IExternalUserDescriptor user) => ExternalLoginProviderHelper.BuildExternalUserId(user.ExternalUserId, user.ExternalProvider);

        public static string BuildExternalRoleId(this string externalRoleId, string provider) => ExternalLoginProviderHelper.BuildExternalRoleId(externalRoleId, provider);

        public static string BuildExternalOrganizationId(this string externalOrganizationId, string provider) => ExternalLoginProviderHelper.BuildExternalOrganizationId(externalOrganizationId, provider);

        public static string ReviseExternalRoleName(this string name) => ExternalLoginProviderHelper.ReviseExternalRoleName(name);

        public static string ReviseExternalOrganizationName(this string name) => ExternalLoginProviderHelper.ReviseExternalOrganizationName(name);

        public static string GetExternalProviderMappingName(this string provider) => ExternalLoginProviderHelper.GetExternalProviderMappingName(provider);

        public static int GetExternalProviderSortOrder(this string provider) => ExternalLoginProviderHelper.GetExternalProviderSortOrder(provider);

        /// <summary>
        /// The value of the first claim of the type (ignoring case), or null.
        /// </summary>
        public static string GetClaimValue(this ClaimsPrincipal principal, string claimType)
        {
            return principal?.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals(claimType))?.Value;
        }

        /// <summary>
        /// The values of all claims of the type (ignoring case).
        /// </summary>
        public static IEnumerable<string> GetClaimValues(this ClaimsPrincipal principal, string claimType)
        {
            return principal?.Claims.Where(c => c.Type.IgnoreCaseEquals(claimType)).Select(c => c.Value).ToList() ?? new List<string>();
        }
    }

    /// <summary>
    /// Ids of what an external login provider (DingTalk, WeChat Work) syncs in: users, roles and
    /// organisations are stored as "&lt;provider&gt;:&lt;external id&gt;", so ids of two providers never
    /// meet; the provider's own top organisation is "&lt;provider&gt;:".
    /// </summary>
    public static class ExternalLoginProviderHelper
    {
        /// <summary>
        /// Id the providers (DingTalk, WeChat Work) give their root organisation.
        /// </summary>
        public const string DefaultRootOrgId = "1";

        private const char IdDelimiter = ':';
        private static readonly char[] InvalidNameChars = { '/', '\\', '$' };

        private static string BuildId(string externalId, string provider) => $"{provider}{IdDelimiter}{externalId}";

        private static string ExtractId(string id, string provider)
        {
            var prefix = provider + IdDelimiter;
            return id != null && id.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? id.Substring(prefix.Length) : id;
        }

        public static string BuildExternalUserId(string externalUserId, string provider) => BuildId(externalUserId, provider);

        /// <summary>
        /// The user id form of versions up to 2.0.3.
        /// </summary>
        public static string BuildExternalUserIdOld(string externalUserId, string provider) => $"{provider}_{externalUserId}";

        public static string BuildExternalRoleId(string externalRoleId, string provider) => BuildId(externalRoleId, provider);

        public static string BuildExternalOrganizationId(string externalOrganizationId, string provider) => BuildId(externalOrganizationId, provider);

        public static string ExtractExternalUserId(string userId, string provider) => ExtractId(userId, provider);

        public static string ExtractExternalRoleId(string roleId, string provider) => ExtractId(roleId, provider);

        public static string ExtractExternalOrganizationId(string organizationId, string provider) => ExtractId(organizationId, provider);

        /// <summary>
        /// A role name as stored: no path or organisation delimiters, trimmed.
        /// </summary>
        public static string ReviseExternalRoleName(string name) => ReviseName(name);

        /// <summary>
        /// An organisation name as stored: no path or organisation delimiters, trimmed.
        /// </summary>
        public static string ReviseExternalOrganizationName(string name) => ReviseName(name);

        private static string ReviseName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var chars = name.Trim().ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(InvalidNameChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }

            return new string(chars);
        }

        /// <summary>
        /// Name of the top organisation the provider's organisations go under: the provider name.
        /// </summary>
        public static string GetExternalProviderMappingName(string provider) => ReviseName(provider);

        /// <summary>
        /// How the provider's organisations are numbered when synced: 0 keeps their reported order.
        /// </summary>
        public static int GetExternalProviderSortOrder(string provider) => 0;
    }
}
