/*
 * Holds the details of one sign-in (provider type and name, user name, password, token and an
 * optional external session id) under a generated GUID Id with a UTC creation time. Both public
 * constructors chain to the protected one, and the six-argument one sets Sid only after the
 * five-argument one has run.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Global
{
    public class UserLoginSessionInfo
    {
        public string Id { get; set; }

        public UserProviderTypes ProviderType { get; set; }

        public string ProviderName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Token { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Id and CreateTime are assigned only here, so each instance built through a public
        /// constructor gets a fresh id and timestamp.
        /// </summary>
        protected UserLoginSessionInfo()
        {
            Id = Guid.NewGuid().ToString("D");
            CreateTime = DateTime.UtcNow;
        }

        public UserLoginSessionInfo(UserProviderTypes providerType, string providerName, string username,
            string password, string token)
            :this()
        {
            ProviderType = providerType;
            ProviderName = providerName;
            UserName = username;
            Password = password;
            Token = token;
        }

        public UserLoginSessionInfo(UserProviderTypes providerType, string providerName, string username,
            string password, string token, string sid)
            : this(providerType, providerName, username, password, token)
        {
            Sid = sid;
        }

        /// <summary>
        /// The external session id the sign-in came with, if any.
        /// </summary>
        public string Sid { get; set; }
    }
}
