/*
 * Wraps another external user and forwards each member to it, returning null, an empty string or
 * an empty sequence when the wrapped user is null. The user name is the one value it can change:
 * when a formatter is supplied, ExternalUserName comes from calling that formatter with the
 * wrapped user instead of reading the wrapped name.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class ExternalLoginProviderUser : IExternalUser
    {
        private readonly IExternalUser _externalUser;
        private readonly Func<IExternalUser, string> _usernameFormatter;
        private ExternalLoginProviderUser()
        {

        }
        public ExternalLoginProviderUser(IExternalUser externalUser, Func<IExternalUser, string> usernameFormatter = null)
        {
            _externalUser = externalUser;
            _usernameFormatter = usernameFormatter;
        }
        public string ExternalUserEmail => _externalUser?.ExternalUserEmail;

        public string ExternalUserMobile => _externalUser?.ExternalUserMobile;

        public string ExternalUserId => _externalUser?.ExternalUserId;

        /// <summary>
        /// The formatter runs on every read without caching and receives the wrapped user even when
        /// that user is null.
        /// </summary>
        public string ExternalUserName => _usernameFormatter == null ? _externalUser?.ExternalUserName : _usernameFormatter(_externalUser);

        public string ExternalProvider => _externalUser?.ExternalProvider;

        public IEnumerable<string> Keys => _externalUser?.Keys;

        public async Task<string> GetValueAsync(string key)
        {
            return _externalUser == null ? string.Empty : (await _externalUser.GetValueAsync(key));
        }

        public async Task<IEnumerable<string>> GetValuesAsync(string key)
        {
            return _externalUser == null ? Enumerable.Empty<string>() : (await _externalUser.GetValuesAsync(key));
        }
    }
}
