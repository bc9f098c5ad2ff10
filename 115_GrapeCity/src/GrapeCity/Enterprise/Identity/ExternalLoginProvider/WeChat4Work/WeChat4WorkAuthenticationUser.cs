/*
 * Holds one WeChat4Work member as read from the API. It exposes the member both as a claims list
 * and through the external-user interfaces: the descriptor properties map directly to the stored
 * fields, and the context lookups go to a key/value store that is built lazily.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkAuthenticationUser : IExternalUser
    {
        private DefaultExternalUserContext _userContext;

        public string UserId { get; set; }
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Avatar { get; set; }
        /// <summary>
        /// A new array is built on every read. Both userid and sub carry UserId, and a null avatar,
        /// name or email becomes an empty string.
        /// </summary>
        public IEnumerable<Claim> Claims => new[]
        {
            new Claim("userid", UserId),
            new Claim("sub", UserId),
            new Claim("avatar", Avatar ?? string.Empty),
            new Claim("name", Name ?? string.Empty),
            new Claim("email", Email ?? string.Empty)
        };

        #region IExternalUserDescriptor
        public string ExternalUserId => UserId;
        public string ExternalUserName => Name;
        public string ExternalProvider => "WeChat4Work";
        public string ExternalUserEmail => Email;
        public string ExternalUserMobile => Mobile;
        #endregion

        #region IExternalUserContext
        /// <summary>
        /// Created on first access from Email, Mobile and Avatar and then cached in _userContext,
        /// so later changes to those properties are not seen. Keys match case-insensitively.
        /// </summary>
        public IExternalUserContext UserContext => _userContext ??= new DefaultExternalUserContext(
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                {nameof(Email), Email},
                {nameof(Mobile), Mobile},
                {nameof(Avatar), Avatar}
            }
        );

        public IEnumerable<string> Keys => UserContext.Keys;

        public async Task<string> GetValueAsync(string key)
        {
            return await UserContext.GetValueAsync(key);
        }

        public async Task<IEnumerable<string>> GetValuesAsync(string key)
        {
            return await UserContext.GetValuesAsync(key);
        }
        #endregion
    }
}
