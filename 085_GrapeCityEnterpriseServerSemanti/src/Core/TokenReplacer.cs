/*
 * Expands placeholders in a connection string in three passes, all answered by the one getValue
 * callback: first %name% tokens, then @{name} user-context entries, then #{name} tenant entries,
 * whose key is sent as "tenant$" plus the name. Each pass runs over the output of the previous
 * one, so text that getValue returns for a % token is itself scanned for @{...} and #{...}. Any
 * placeholder whose callback result is null aborts the whole call with an exception rather than
 * being left in place.
 */
using System;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Server.Semantic.Core
{
    /// <summary>
    /// Replacer for ConnectionStrings tokens.
    /// <see cref="GrapeCity.ActiveReports.Data.Providers.ConnectionStringReplacer"/>
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "TokenReplacer.cs")]
    public static class TokenReplacer
    {
        /// <summary>
        /// A token name is letters, digits, underscores, dots and whitespace between two percent
        /// signs. Text such as "%%" or "%a-b%" does not match and stays literal.
        /// </summary>
        private static readonly Regex _tokenRegex =
            new Regex(@"%(?<token>[\w_\.\s]+)%", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// The lookbehind skips an @ preceded by another @, so "@@{x}" is not expanded and both @
        /// characters remain. The lazy .+? ends the name at the first closing brace and needs at
        /// least one character.
        /// </summary>
        private const string _userContextPattern = @"(?<!@)@\{(.+?)\}";

        private static readonly Regex _userContextRegex =
            new Regex(_userContextPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Same shape as the user-context pattern but with #, so "##{x}" is left as is.
        /// </summary>
        private const string _multiTenantPattern = @"(?<!#)#\{(.+?)\}";

        private const string _tenantClaimPrefix = "tenant$";

        private static readonly Regex _multiTenantRegex =
            new Regex(_multiTenantPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Replaces tokens with values.
        /// </summary>
        /// <param name="input">Connection String which contains tokens.</param>
        /// <param name="prefix">Prefix for tokens.</param>
        /// <param name="getValue">Function which returns replacement value for token.</param>
        /// <returns>Input connection string with tokens replaced.</returns>
        public static string ReplaceTokens(string input, string prefix, Func<string, string> getValue)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            if (getValue == null) throw new ArgumentNullException(nameof(getValue));
            var results = _tokenRegex.Replace(input, match =>
            {
                var token = match.Groups["token"].Value;
                var tokenValue = token;
                if (!string.IsNullOrEmpty(prefix))
                {
                    // With prefix "db.", the token "DB.Host" matches case-insensitively and
                    // getValue receives "Host". A token without the prefix is an error, not
                    // skipped.
                    if (token.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        tokenValue = token.Substring(prefix.Length);
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            string.Format("Connection String contains invalid token '{0}' which has no '{1}' prefix.",
                                token, prefix));
                    }
                }
                // Reached when the token is exactly the prefix, for example "%db.%" with prefix
                // "db."; without a prefix the regex already guarantees a non-empty name.
                if (string.IsNullOrEmpty(tokenValue))
                {
                    throw new InvalidOperationException("Connection String contains invalid tokens.");
                }
                var result = getValue(tokenValue);
                if (result == null)
                {
                    throw new InvalidOperationException(
                        string.Format("Connection String contains unsupported token '{0}'.", token));
                }
                return result;
            });
            if (_userContextRegex.IsMatch(results))
            {
                // Prefix checks do not apply to this pass or the tenant pass; the name between the
                // braces goes to getValue verbatim.
                results = _userContextRegex.Replace(results, match =>
                {
                    var matchGroups = match.Groups;
                    var value = matchGroups[1].Value ?? "";
                    var result = getValue(value);
                    if (result == null)
                    {
                        throw new ArgumentException("Can not fill user context '" + value + "' for connection string.", value);
                    }
                    return result;
                });
            }
            if (_multiTenantRegex.IsMatch(results))
            {
                results = _multiTenantRegex.Replace(results, match =>
                {
                    var matchGroups = match.Groups;
                    var value = matchGroups[1].Value ?? "";
                    var result = getValue(_tenantClaimPrefix + value);
                    if (result == null)
                    {
                        throw new ArgumentException("Can not fill tenant context '" + value + "' for connection string.", value);
                    }
                    return result;
                });
            }
            return results;
        }
    }
}
