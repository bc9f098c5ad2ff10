using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    /// <summary>
    /// Finds the context tokens of a connection string: "@{name}" takes a claim of the user,
    /// "#{name}" a property of the user's organization (tenant).
    /// </summary>
    internal static class ConnectionStringChecker
    {
        private static readonly Regex _userContextRegex = new Regex(DataProviderManager.USER_CONTEXT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex _tenantContextRegex = new Regex(DataProviderManager.MULTI_TENANT_PATTERN, RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static bool HasUserContextTokens(string connectionString)
            => !string.IsNullOrEmpty(connectionString) && _userContextRegex.IsMatch(connectionString);

        public static bool HasTenantContextTokens(string connectionString)
            => !string.IsNullOrEmpty(connectionString) && _tenantContextRegex.IsMatch(connectionString);
    }
}
