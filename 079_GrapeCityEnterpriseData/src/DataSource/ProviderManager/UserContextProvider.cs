/*
 * Turns a user's claims into a read-only lookup from claim type to values, ignoring case and
 * dropping the token and identity claims listed in IgnoredUserContextProperties. Both constructors
 * apply the same filter. With null or no claims the lookup stays empty, so Count is zero and
 * indexing any key gives an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public sealed class UserContextProvider : IUserContextProvider
    {
        public static readonly string[] IgnoredUserContextProperties = new string[] { "nbf", "exp", "iss", "aud", "client_id", "sub", "auth_time", "idp", "userid", "avatar", "licenseInfo", "license", "scope", "amr" };

        /// <summary>
        /// Starts as an empty lookup so that every member works even when a constructor does not
        /// build one.
        /// </summary>
        private ILookup<string, string> _lookup = Enumerable.Empty<string>().ToLookup(x => (string)null);

        public UserContextProvider(ClaimsPrincipal userClaims)
        {
            if (userClaims != null && userClaims.Claims.Any())
            {
                _lookup = userClaims.Claims.Where(c => !IgnoredUserContextProperties.Contains(c.Type, StringComparer.InvariantCultureIgnoreCase)).ToLookup(c => c.Type, c => c.Value, StringComparer.InvariantCultureIgnoreCase);
            }
        }

        public UserContextProvider(IEnumerable<Claim> claims)
        {
            if (claims != null && claims.Any())
            {
                _lookup = claims.Where(c => !IgnoredUserContextProperties.Contains(c.Type, StringComparer.InvariantCultureIgnoreCase)).ToLookup(c => c.Type, c => c.Value, StringComparer.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// A claim type that appears several times returns all of its values in claim order. A
        /// missing key returns an empty sequence rather than throwing.
        /// </summary>
        public IEnumerable<string> this[string key] => _lookup[key];

        public int Count => _lookup.Count;

        public bool Contains(string key) => _lookup.Contains(key);

        public IEnumerator<IGrouping<string, string>> GetEnumerator() => _lookup.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _lookup.GetEnumerator();
    }
}
