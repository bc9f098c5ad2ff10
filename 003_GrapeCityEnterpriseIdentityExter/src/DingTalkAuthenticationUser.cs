/*
 * Represents a user profile deserialized from DingTalk's user JSON and exposes it through the
 * external-identity interfaces. The External* properties map onto its fields, Claims builds
 * sign-in claims from them, and key lookups go through a DefaultExternalUserContext created on
 * first use.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkAuthenticationUser : IExternalUser, IExternalUserDescriptor, IExternalUserContext
    {
        public string UserId { get; set; }

        public string Mobile { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Avatar { get; set; }

        public bool Active { get; set; }

        public string ExternalUserId => this.UserId;

        public string ExternalUserName => this.Name;

        public string ExternalProvider => "DingTalk";

        public string ExternalUserEmail => this.Email;

        public string ExternalUserMobile => this.Mobile;

        /// <summary>
        /// Cached context, built on first access to UserContext from the field values at that
        /// moment; later changes to Email, Mobile, Avatar or Active do not reach it.
        /// </summary>
        private DefaultExternalUserContext _userContext;

        public IExternalUserContext UserContext
        {
            get
            {
                if (this._userContext == null)
                {
                    // Keys ignore case, so "email" finds Email. Active is stored as its bool text,
                    // "True" or "False".
                    this._userContext = new DefaultExternalUserContext(
                        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                        {
                            { "Email", this.Email },
                            { "Mobile", this.Mobile },
                            { "Avatar", this.Avatar },
                            { "Enabled", this.Active.ToString() }
                        });
                }
                return this._userContext;
            }
        }

        public IEnumerable<Claim> Claims
        {
            get
            {
                // UserId feeds both the userid and sub claims. Email and Avatar fall back to empty
                // strings, while Name is passed as is.
                return new Claim[]
                {
                    new Claim("userid", this.UserId),
                    new Claim("sub", this.UserId),
                    new Claim("name", this.Name),
                    new Claim("email", this.Email ?? string.Empty),
                    new Claim("avatar", this.Avatar ?? string.Empty)
                };
            }
        }

        /// <summary>
        /// Reading Keys also creates the cached context if it does not exist yet.
        /// </summary>
        public IEnumerable<string> Keys => this.UserContext.Keys;

        public async Task<string> GetValueAsync(string key)
        {
            return await this.UserContext.GetValueAsync(key);
        }

        public async Task<IEnumerable<string>> GetValuesAsync(string key)
        {
            return await this.UserContext.GetValuesAsync(key);
        }
    }
}
