/*
 * Exposes a principal's claims as user-context key/value pairs: the constructor drops the listed
 * claim types and groups the remaining claim values by type, ignoring case, into a lookup that
 * Keys, GetValue and GetValues read from.
 */
using System;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    internal class CyravexUserContext : UserContext
    {
        public static readonly string[] IgnoredUserContextProperties = new[]
            {
            "nbf", "exp", "iss", "aud", "client_id", "sub",
            "auth_time", "idp", "userid",
            "avatar", ClaimTypes.Name,
            "pluginLicense", "licenseInfo",
            "license", "scope", "amr"
        };
        /// <summary>
        /// Empty default, so a null principal or one with no claims yields no keys, null from
        /// GetValue and an empty array from GetValues.
        /// </summary>
        private readonly ILookup<string, string> _lookup = Enumerable.Empty<string>().ToLookup(x => (string)null);

        public CyravexUserContext(ClaimsPrincipal userClaims)
        {
            if (userClaims is not null && userClaims.Claims.Any())
            {
                // Claims "Region"="East" and "region"="West" fall into one group, so
                // GetValue("REGION") returns "East" and GetValues returns both values.
                _lookup = userClaims.Claims
                    .Where(c => !IgnoredUserContextProperties.Contains(c.Type, StringComparer.InvariantCultureIgnoreCase))
                    .ToLookup(c => c.Type, c => c.Value, StringComparer.InvariantCultureIgnoreCase);
            }
        }

        public override string[] Keys => _lookup.Select(g => g.Key).ToArray();

        public override string GetValue(string key)
        {
            if (_lookup.Contains(key))
                return _lookup[key].FirstOrDefault();

            return null;
        }

        public override string[] GetValues(string key)
        {
            if (_lookup.Contains(key))
                return _lookup[key].ToArray();

            return new string[] { };
        }
    }
}
