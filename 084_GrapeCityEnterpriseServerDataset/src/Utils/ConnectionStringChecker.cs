using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Finds the context tokens of a connection string: "@{name}" takes a claim of the user,
    /// "#{name}" a property of the user's organization (tenant), in the patterns the provider
    /// manager fills them with.
    /// </summary>
    internal static class ConnectionStringChecker
    {
        private static readonly Regex _userContextRegex = new Regex(DataProviderManager.USER_CONTEXT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex _tenantContextRegex = new Regex(DataProviderManager.MULTI_TENANT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static bool HasUserContextTokens(this string connectionString)
            => !string.IsNullOrEmpty(connectionString) && _userContextRegex.IsMatch(connectionString);

        public static bool HasTenantContextTokens(this string connectionString)
            => !string.IsNullOrEmpty(connectionString) && _tenantContextRegex.IsMatch(connectionString);

        /// <summary>
        /// The distinct organization property names, in their order in the string.
        /// </summary>
        public static List<string> GetTenantContextTokens(this string connectionString)
            => GetTokens(_tenantContextRegex, connectionString);

        /// <summary>
        /// The user-context names of the string that are none of the given claim types.
        /// </summary>
        public static List<string> CheckContexts(string connectionString, IEnumerable<string> availableClaimTypes)
        {
            var claimTypes = new HashSet<string>(availableClaimTypes ?? Enumerable.Empty<string>());
            return GetTokens(_userContextRegex, connectionString).Where(name => !claimTypes.Contains(name)).ToList();
        }

        private static List<string> GetTokens(Regex regex, string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return new List<string>();
            }
            return regex.Matches(connectionString).Select(m => m.Groups[1].Value).Distinct().ToList();
        }
    }
}
