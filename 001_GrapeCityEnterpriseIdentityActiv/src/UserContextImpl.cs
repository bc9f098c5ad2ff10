/*
 * Exposes a dictionary of user attributes through IExternalUserContext and answers both
 * single-value and multi-value lookups from the same map.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    /// <summary>
    /// Provides the user profile and other user attributes.
    /// </summary>
    internal sealed class UserContextImpl : IExternalUserContext
    {
        /// <summary>
        /// Held by reference, not copied, so lookups see any later changes the owner makes to the
        /// dictionary.
        /// </summary>
        private readonly IDictionary<string, string> _properties;

        public UserContextImpl(IDictionary<string, string> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// Gets the names of user attributes.
        /// </summary>
        public IEnumerable<string> Keys => _properties.Keys;

        /// <inheritdoc />
        public IExternalUserContext Clone()
        {
            // The copy always compares keys case-insensitively, whatever comparer the original
            // used, and later changes to either dictionary do not affect the other.
            return new UserContextImpl(new Dictionary<string, string>(_properties, StringComparer.InvariantCultureIgnoreCase));
        }

        /// <inheritdoc />
        public Task<string?> GetValueAsync(string key)
        {
            return Task.Run<string?>(() =>
            {
                // Blank or whitespace-only keys return null without a lookup, and a missing key
                // also returns null.
                if (string.IsNullOrWhiteSpace(key))
                    return null;

                // Get attribute value.
                return _properties.TryGetValue(key, out var value) ? value : null;
            });
        }

        /// <inheritdoc />
        public async Task<IEnumerable<string>?> GetValuesAsync(string key)
        {
            // Get attribute value.
            return string.IsNullOrEmpty(key) ?
                null :
                (await GetValueAsync(key) is var value ? new[] { value } : null)!;
        }
    }
}
